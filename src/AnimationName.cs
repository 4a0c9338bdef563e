/// <summary>
/// 动画名字
/// </summary>
public enum AnimationName
{
    /// <summary>
    /// Values 0 to 8 match the DrumNoteSignal order from CRASH to CRASH2.
    /// </summary>
    Fruit_CRASH = 0,            //  Crash 1
    Fruit_HIHAT = 1,            //  HiHat
    Fruit_SNARE = 2,            //  Snare
    Fruit_KICK = 3,             // BD
    Fruit_TOM1 = 4,             // 大Tom
    Fruit_TOM2 = 5,             // 中Tom
    Fruit_TOM3 = 6,             // 小Tom
    Fruit_RIDE = 7,             // RIDE
    Fruit_CRASH2 = 8,          // CRASH 2 

    /// <summary>
    /// StarBoom1 continues implicitly at 9, so inserting members above shifts every later value.
    /// </summary>
    StarBoom1,                   // 星星爆炸特效
    StarBoom2,
    StarBoom3,
    StarBoom4,
    StarBoom5,

    FruitBoom0,                  // 半击打水果爆炸
    FruitBoom1,
    FruitBoom2,
    FruitBoom3,
    FruitBoom4,
    FruitBoom5,
    FruitBoom6,
    FruitBoom7,
    FruitBoom8
}
