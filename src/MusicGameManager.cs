/*
 * Turns drum signals into game feedback for the current mode. HitDrumSignal dispatches on MGMode:
 * each handled mode animates the struck pad and grades the first shown chart note for that drum
 * against MidiPlayer's clock. Pro and Animal modes also grade the first matching object in the Pro
 * list. Grading applies three thresholds to note time minus current time and reports a perfect or
 * good hit to the Fruit or Animal window. Init loads the sprite arrays from Resources.
 */
using DG.Tweening;
using UnityEngine;
using UnityMidi;

public class MusicGameManager : Singleton<MusicGameManager>, IMsgReceiver, IMsgSender
{

    public Sprite[] GoldCoin;
    public Sprite[] ComboNumber;
    public Sprite[] GameOverNumber;
    public Sprite[] RoleNum;
    public EGameMode MGMode = EGameMode.None;

    /// <summary>
    /// Thresholds apply to span = note time minus player time. An early hit counts when span is
    /// below 50; a late hit is perfect above -150 and good above -400. Example with a note at 1000:
    /// player at 960 gives 40 (perfect), at 1100 gives -100 (perfect), at 1300 gives -300 (good),
    /// and at 900 or 1420 nothing happens.
    /// </summary>
    float hit_early_time = 50f;
    float hit_perfect_time = -150f;
    float hit_later_time = -400f;
    public void Init(Transform root) {
        GoldCoin = Resources.LoadAll<Sprite>("Image/Coin");
        ComboNumber = Resources.LoadAll<Sprite>("Image/Num");
        GameOverNumber = new Sprite[10];
        // GameOverNumber always has ten slots, loaded from number/0 to number/9. An asset that is
        // not found leaves its slot null.
        for ( int i = 0; i < 10; i++ ) {
            GameOverNumber[i] = Resources.Load<Sprite>("number/"+i);
        }
        RoleNum = Resources.LoadAll<Sprite>("Image/gold");
    }

    #region 鼓机
    
    public void HitDrumSignal(DrumSignal drum) {
        // Modes other than Pro, Animal and Fruit, including None, ignore the strike. Fruit mode
        // grades only the shown-note lists; Pro and Animal modes also grade List_AllProObj.
        switch ( MGMode ) {

            case EGameMode.ProMode:
                HitDrum(drum, EGameMode.ProMode);
                ProModeHitDrum(drum);
                break;
            case EGameMode.AnimalMode:
                HitDrum(drum, EGameMode.AnimalMode);
                ProModeHitDrum(drum);
                break;
            case EGameMode.FruitMode:
                HitDrum(drum, EGameMode.FruitMode);
                break;
        }
    }

    void ProModeHitDrum( DrumSignal drum ) {
        // Only the first object with a matching drum is graded, even when it falls outside the
        // timing window, so one strike never scores two notes.
        for ( int i = 0 ; i < MIDIGlobalSetting.List_AllProObj.Count ; i++ ) {
            if ( MIDIGlobalSetting.List_AllProObj[ i ]._Drum == drum ) {
                ProMode_CompareInputTime(MIDIGlobalSetting.List_AllProObj[ i ]);
                break;
            }
        }
    }

    /// <summary>
    /// Uses the same thresholds as CompareInputTime, applied to BeginTime. State 1 is passed for
    /// early and perfect hits, and 2 for good ones.
    /// </summary>
    private void ProMode_CompareInputTime( MusicProObject midi ) {
        var span = midi._MidiInfo.BeginTime - MidiPlayer.GetInstance().CurrentTime;
        if ( span > 0 ) {
            if ( span < hit_early_time ) {
                midi.ChangeThisObj(true, 1);
            }
        }
        else {
            if ( span > hit_perfect_time ) {
                midi.ChangeThisObj(true, 1);
            }
            else if ( span > hit_later_time ) {
                midi.ChangeThisObj(true, 2);
            }
        }
    }

    void HitDrum(DrumSignal drum, EGameMode mode) {

        var signal = (int)drum;
        // Enum values 9 and 10 reuse the pad animation at index 1. The note search below still
        // uses the original drum.
        if (signal == 9 || signal == 10) {//如果双底鼓，击打鼓只有第一个
            signal = 1;
        }
        GetDrumChange( signal, mode );
        // AB mode searches its own list. In both lists only the first note for this drum is
        // graded.
        if ( GameManager.Instance.isAB ) {
            for ( int i = 0 ; i < MIDIGlobalSetting.List_ABDanShowedMidiObj.Count ; i++ ) {
                if ( MIDIGlobalSetting.List_ABDanShowedMidiObj[ i ]._Drum == drum ) {
                    CompareInputTime(MIDIGlobalSetting.List_ABDanShowedMidiObj[ i ], mode);
                    break;
                }
            }
        }
        else {
            for ( int i = 0 ; i < MIDIGlobalSetting.List_ShowedMidiObj.Count ; i++ ) {
                if(MIDIGlobalSetting.List_ShowedMidiObj[i]._Drum== drum) {
                    CompareInputTime(MIDIGlobalSetting.List_ShowedMidiObj[ i ], mode);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// signal indexes MidiObj_ClickDrum directly, so it must be a valid index there. Each case
    /// kills any running tween on the pad, snaps it smaller, and tweens it back over 0.2 on the
    /// fixed update: Fruit goes 0.85 to 1, Animal 0.73 to 0.84, and Pro 0.85 to 1 with no window
    /// animation.
    /// </summary>
    private void GetDrumChange( int signal, EGameMode mode ) {
        var scale = 1f;
        switch (mode) {
            case EGameMode.FruitMode:
                scale = 1f;
                MIDIGlobalSetting.MidiObj_ClickDrum[ signal ].DOKill();
                MIDIGlobalSetting.MidiObj_ClickDrum[signal].localScale = new Vector3(0.85f,0.85f,0.85f);
                MIDIGlobalSetting.MidiObj_ClickDrum[ signal ].DOScale(new Vector3(scale, scale,scale),0.2f).SetUpdate(UpdateType.Fixed);
                FruitGameWindow window1 = (FruitGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.FruitGameWindow.ToString());
                if(window1 != null) {
                    window1.HitDrumAnime(signal);
                }
                break;
            case EGameMode.AnimalMode:
                scale = 0.84f;
                MIDIGlobalSetting.MidiObj_ClickDrum[ signal ].DOKill();
                MIDIGlobalSetting.MidiObj_ClickDrum[signal].localScale = new Vector3(0.73f, 0.73f,0.73f);
                MIDIGlobalSetting.MidiObj_ClickDrum[ signal ].DOScale(new Vector3(scale,scale,scale), 0.2f).SetUpdate(UpdateType.Fixed);
                AnimalGameWindow window2 = (AnimalGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.AnimalGameWindow.ToString());
                if(window2 != null) {
                    window2.HitDrumAnime(signal);
                }
                break;
            case EGameMode.ProMode:
                scale = 1f;
                int i = signal;
                MIDIGlobalSetting.MidiObj_ClickDrum[ i ].DOKill();
                MIDIGlobalSetting.MidiObj_ClickDrum[i].localScale = new Vector3(0.85f,0.85f,0.85f);
                MIDIGlobalSetting.MidiObj_ClickDrum[ i ].DOScale(new Vector3(scale, scale,scale), 0.2f).SetUpdate(UpdateType.Fixed);
                break;
        }
    }

    void CompareInputTime( MidiGameObject midi_obj, EGameMode mode ) {
        var span = midi_obj._MidiData.time - MidiPlayer.GetInstance().CurrentTime;
        if ( span > 0 ) {
            if ( span < hit_early_time ) {
                HittedGetGoal(midi_obj, mode);
            }
        }
        else {
            if ( span > hit_perfect_time ) {
                HittedGetGoal(midi_obj, mode);
            }
            else if ( span > hit_later_time ) {
                HittedGetGoal(midi_obj, mode, 2);
            }
        }
    }
    void HittedGetGoal(MidiGameObject midi_obj, EGameMode mode,int state =1) {

        // The index reported to the window comes from the note's own noteId through
        // FromSignal_Note, not from the pad that was hit. Open and closed hi-hat notes therefore
        // report distinct indices.
        var signal = (int)DrumSignalGet.FromSignal_Note(midi_obj._MidiData.noteId);
        midi_obj.HitFruitObj();

        // Pro mode has no case here, so it only calls HitFruitObj. State values other than 1 and 2
        // report nothing.
        switch (mode) {
            case EGameMode.FruitMode:
                FruitGameWindow fruitWindow = (FruitGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.FruitGameWindow.ToString());
                if ( fruitWindow != null ) {
                    if ( GameManager.Instance.isAB ) {
                        if ( state == 1 )
                            fruitWindow.ABDanPerfectHit(signal);
                        else if ( state == 2 ) {
                            fruitWindow.ABDanGoodHit(signal);
                        }
                    }
                    else {
                        if ( state == 1 )
                            fruitWindow.PerfectHit(signal);
                        else if ( state == 2 ) {
                            fruitWindow.GoodHit(signal);
                        }
                    }
                }
                break;
            case EGameMode.AnimalMode:
                AnimalGameWindow animalWindow = (AnimalGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.AnimalGameWindow.ToString());
                if ( animalWindow != null ) {
                    if ( GameManager.Instance.isAB ) {
                        if ( state == 1 )
                            animalWindow.ABDanPerfectHit(signal);
                        else if ( state == 2 ) {
                            animalWindow.ABDanGoodHit(signal);
                        }
                    }
                    else {
                        if ( state == 1 )
                            animalWindow.PerfectHit(signal);
                        else if ( state == 2 ) {
                            animalWindow.GoodHit(signal);
                        }
                    }
                }
                break;
        }
    }
    #endregion
}
