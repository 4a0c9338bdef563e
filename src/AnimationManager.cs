/*
 * Plays frame-by-frame sprite animations on UI Images. AnimationManager is a singleton created on
 * first request. It registers every BaseAnimation under an AnimationName. Each frame it advances
 * the animations in animationPlaying, and it also ticks the CheckInternet singleton with unscaled
 * time. A BaseAnimation needs its Image from InitImage and its name from AddAnimation before
 * AnimationPlay, which puts it in the manager's playing list. Its own Update then shows one sprite
 * per frame interval, and it removes itself again when a non-looping run ends. Sprites come either
 * from Resources at construction or from ResLoadManager's loaded bundle sprites.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class AnimationManager : MonoBehaviour {
    public List<BaseAnimation> animationPlaying;
    /// <summary>
    /// Keyed by AnimationName so an animation enters animationPlaying only once; only the keys are
    /// read, so there is at most one playing entry per name.
    /// </summary>
    public Dictionary<AnimationName, int> animationPlayingDic;
    public Dictionary<AnimationName, BaseAnimation> animationDic;
    private static AnimationManager instance = null;
    /// <summary>
    /// Creates the manager on a new GameObject on the first call; par is only used then, and later
    /// calls return the same instance whatever they pass.
    /// </summary>
    public static AnimationManager GetInstance(Transform par = null)
    {
        if(instance == null)
        {
            GameObject go = new GameObject("AnimationManager");
            if(par != null)
            {
                go.transform.parent = par.transform;
            }
            instance = go.AddComponent<AnimationManager>();
        }
        return instance;
    }

    private void Awake()
    {
        // Unity runs Awake during AddComponent, so these containers exist by the time GetInstance
        // returns.
        animationPlaying = new List<BaseAnimation>();
        animationDic = new Dictionary<AnimationName, BaseAnimation>();
        animationPlayingDic = new Dictionary<AnimationName, int>();
    }
    /// <summary>
    /// Must run only once: AddAnimation uses Dictionary.Add, which throws ArgumentException on a
    /// key already present.
    /// </summary>
    public void InitAllAnimation()
    {
        // Enum values 0 to 8 get fruit-hit animations that start with no sprites and take them
        // from the androidfruithitanim bundle; 0.5 s over 10 sprites, for instance, gives 0.05 s
        // per frame.
        for (int i = 0; i < 9; i++)
        {
            BaseAnimation ba = new BaseAnimation(0.5f , "FruitHitAnim/" ,false ,false);
            AnimationName key = (AnimationName)i;
            AddAnimation(key, ba);
            ba.SetAssetBundle(AssetBundleName.androidfruithitanim);
        }
        // Values 9 to 13 use the starboom bundle and pass isLastFrame true, so the final sprite
        // stays visible when playback ends.
        for (int i = 9; i < 14; i++)
        {
            BaseAnimation ba = new BaseAnimation(0.4f, "StarBoom/", false , true);
            AnimationName key = (AnimationName)i;
            AddAnimation(key, ba);
            ba.SetAssetBundle(AssetBundleName.starboom);
        }
        // The nine explosion effects load their frames from Resources at Effect/<n>/0 onward; 0.3
        // s over 9 sprites is about 0.033 s per frame, and over 7 sprites about 0.043 s.
        BaseAnimation ba2;
        ba2 = new BaseAnimation(0.3f, "Effect/" + 0 + "/", false, false, 9);
        AddAnimation(AnimationName.FruitBoom0, ba2);
        ba2 = new BaseAnimation(0.3f, "Effect/" + 1 + "/", false, false, 9);
        AddAnimation(AnimationName.FruitBoom1, ba2);
        ba2 = new BaseAnimation(0.3f, "Effect/" + 2 + "/", false, false, 7);
        AddAnimation(AnimationName.FruitBoom2, ba2);
        ba2 = new BaseAnimation(0.3f, "Effect/" + 3 + "/", false, false, 7);
        AddAnimation(AnimationName.FruitBoom3, ba2);
        ba2 = new BaseAnimation(0.3f, "Effect/" + 4 + "/", false, false, 7);
        AddAnimation(AnimationName.FruitBoom4, ba2);
        ba2 = new BaseAnimation(0.3f, "Effect/" + 5 + "/", false, false, 7);
        AddAnimation(AnimationName.FruitBoom5, ba2);
        ba2 = new BaseAnimation(0.3f, "Effect/" + 6 + "/", false, false, 7);
        AddAnimation(AnimationName.FruitBoom6, ba2);
        ba2 = new BaseAnimation(0.3f, "Effect/" + 7 + "/", false, false, 8);
        AddAnimation(AnimationName.FruitBoom7, ba2);
        ba2 = new BaseAnimation(0.3f, "Effect/" + 8 + "/", false, false, 8);
        AddAnimation(AnimationName.FruitBoom8, ba2);
        
    }

    /// <summary>
    /// Returns null for a name that was never registered.
    /// </summary>
    public BaseAnimation GetAnimationByName(AnimationName name)
    {
        BaseAnimation ba = null;
        if (animationDic.ContainsKey(name))
        {
            ba = animationDic[name];
        }
        return ba;
    }

    /// <summary>
    /// The key is stored in the animation too, because BaseAnimation uses it to add and remove
    /// itself in animationPlayingDic.
    /// </summary>
    void AddAnimation(AnimationName key, BaseAnimation obj)
    {
        obj.SetAnimationName(key);
        animationDic.Add(key, obj);
    }
    void Update () {
        for (int i = 0; i < animationPlaying.Count; i++)
        {           
            animationPlaying[i].Update(Time.deltaTime);
        }
        Singleton<CheckInternet>.Instance.Update(Time.unscaledDeltaTime);
    }
}

/// <summary>
/// One named sprite sequence bound to a single Image; all playback state lives here, and the
/// manager only supplies the elapsed time each frame.
/// </summary>
public class BaseAnimation
{
    public List<Sprite> spriteList;
    private Image image_disPlay;
    private float float_playTime;
    private float float_frameTime;
    private int int_index;
    private bool bool_play;
    private bool bool_loop;
    private bool bool_lastFrame;
    private float float_currentTime;
    private OnComplete onComplete;
    private OnComplete playingEvent;
    private int int_handleTime;
    private AnimationName currentAnimationName;
    private string assetPath;
    public AssetBundleName assetName;
    /// <summary>
    /// A count above 0 preloads sprites assetPath+0 up to assetPath+(count-1) from Resources; with
    /// 0 the list is left for SetAssetBundle or AddSprite to fill.
    /// </summary>
    public BaseAnimation(float playTime , string assetPath, bool isLoop, bool isLastFrame ,int count = 0)
    {
        this.float_playTime = playTime;
        this.assetPath = assetPath;
        this.bool_loop = isLoop;
        this.bool_lastFrame = isLastFrame;
        if (count > 0)
        {
            spriteList = new List<Sprite>();
            for (int i = 0; i < count; i++)
            {
                Sprite sprite = Resources.Load<Sprite>(assetPath + i);
                spriteList.Add(sprite);
            }
        }
    }

    public string AssetPath { get { return this.assetPath; } }

    public void SetAnimationName(AnimationName objName)
    {
        currentAnimationName = objName;
    }
    /// <summary>
    /// 更新消耗统计时间
    /// </summary>
    /// <param name="delTime"></param>
    public void Update(float delTime)
    {
        if (bool_play == true)
        {
            float_currentTime += delTime;
            // The timer is reset to 0 rather than reduced, so at most one frame advances per
            // Update however large delTime is.
            if (float_currentTime >= float_frameTime)
            {
                if (int_index < spriteList.Count)
                {
                    image_disPlay.sprite = spriteList[int_index];
                    // playingEvent fires on the tick that shows sprite int_handleTime and is never
                    // cleared, so a looping animation fires it every cycle.
                    if(int_handleTime != -1 && int_handleTime < spriteList.Count)
                    {
                        if (playingEvent != null)
                        {
                            if (int_index == int_handleTime)
                            {
                                playingEvent();
                            }
                        }
                    }                  
                    int_index++;
                }
                else
                {
                    // This branch is reached one tick after the last sprite is shown, when
                    // int_index equals the sprite count.
                    if (bool_loop)
                    {
                        int_index = 0;
                    }
                    else
                    {
                        bool_play = false;
                        if (AnimationManager.GetInstance().animationPlayingDic.ContainsKey(currentAnimationName))
                        {
                            AnimationManager.GetInstance().animationPlaying.Remove(this);
                            AnimationManager.GetInstance().animationPlayingDic.Remove(currentAnimationName);
                        }                     
                        // Without isLastFrame the Image is made fully transparent, so nothing is
                        // left on screen.
                        if (bool_lastFrame == false)
                        {
                            image_disPlay.color = new Color(1, 1, 1, 0);
                        }
                        if (onComplete != null)
                        {
                            onComplete();
                            // onComplete is cleared after one call, so each AnimationPlay needs a
                            // fresh SetOnComplete; playingEvent is kept.
                            onComplete = null;
                        }
                    }
                }
                float_currentTime = 0;
            }
        }
    }

    /// <summary>
    /// Both setters return this so they can be chained, e.g. anim.SetPlayingEvent(3,
    /// f).SetOnComplete(g).
    /// </summary>
    public BaseAnimation SetPlayingEvent(int count, OnComplete something)
    {
        int_handleTime = count;
        playingEvent = something;
        return this;
    }
    public BaseAnimation SetOnComplete(OnComplete onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public void AnimationPlay()
    {
        image_disPlay.color = new Color(1, 1, 1, 1);
        // Registering with the manager is what makes its Update drive this animation; a name
        // already playing is not added twice.
        if (!AnimationManager.GetInstance().animationPlayingDic.ContainsKey(currentAnimationName))
        {
            AnimationManager.GetInstance().animationPlaying.Add(this);
            AnimationManager.GetInstance().animationPlayingDic.Add(currentAnimationName, 1);
        }
        // Only a looping animation that is already playing keeps its current frame on restart;
        // every other case starts at sprite 0.
        if (!bool_loop || !bool_play)
        {
            int_index = 0;
        }
        // Bundle sprites loaded after construction replace the list here, and the frame interval
        // is recomputed from the new count.
        if (ResLoadManager.GetInstance().dicAssetSprite.ContainsKey(assetName))
        {
            spriteList = ResLoadManager.GetInstance().dicAssetSprite[assetName];
        }
        if (spriteList.Count > 0)
        {
            float_frameTime = float_playTime / spriteList.Count;
        }
        bool_play = true;

    }

    public void AnimationStop()
    {
        if (AnimationManager.GetInstance().animationPlayingDic.ContainsKey(currentAnimationName))
        {
            AnimationManager.GetInstance().animationPlaying.Remove(this);
            AnimationManager.GetInstance().animationPlayingDic.Remove(currentAnimationName);
        }
        // Stopping sets the Image/blank sprite and alpha 0, unlike a natural end, which may keep
        // the last frame.
        image_disPlay.sprite = Resources.Load<Sprite>("Image/blank");
        image_disPlay.color = new Color(1, 1, 1, 0);
        bool_play = false;
        int_index = 0;
    }

    public void AddSprite(Sprite assetObj)
    {
        if (spriteList == null)
        {
            spriteList = new List<Sprite>();
        }
        spriteList.Add(assetObj);
    }

    /// <summary>
    /// Takes the bundle's sprites only if ResLoadManager already holds them; AnimationPlay checks
    /// again later.
    /// </summary>
    public void SetAssetBundle(AssetBundleName assetName)
    {
        this.assetName = assetName;
        if (ResLoadManager.GetInstance().dicAssetSprite.ContainsKey(assetName))
        {
            spriteList = ResLoadManager.GetInstance().dicAssetSprite[assetName];
        }
        if (spriteList.Count > 0)
        {
            float_frameTime = float_playTime / spriteList.Count;
        }
    }

    public void InitImage(Image objImage)
    {
        this.image_disPlay = objImage;
    }
}
