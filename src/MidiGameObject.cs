/*
 * Drives one falling note in the fruit and animal game modes. Init fixes the drum lane and target
 * point. ShowMidiObj then registers the note as on screen and tweens it to the target, so it
 * arrives when the MIDI clock reaches the note's time. A hit plays the root's animation and
 * destroys the root once that finishes. An unhit note gets a Rigidbody on arrival, falls, and
 * counts as a miss half a second later. Either outcome advances MIDIGlobalSetting.Cur_MidiIndex
 * and removes the note from the shown list picked by GameManager.Instance.isAB.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityMidi;

public class MidiGameObject : MonoBehaviour, IMsgReceiver, IMsgSender
{
    private Transform _Root;
    public DrumMidiData _MidiData;
    public EGameMode _GameMode;
    public DrumSignal _Drum;

    private Vector3 end_position; //目标位置

    private Vector3 startPos; //生成位置

    /// <summary>
    /// Seconds spent at the target without a hit. It grows only while playback is in the Play
    /// state.
    /// </summary>
    private float end_time; //物体移动到目标点额外的等待时间
    /// <summary>
    /// Set when the tween completes and cleared once the miss is counted, so each note counts as a
    /// miss at most once.
    /// </summary>
    private bool isEnd;
    /// <summary>
    /// Blocks the miss path, the falling Rigidbody and the destroy-below-the-drum check.
    /// </summary>
    private bool isHitted;

    /// <summary>
    /// Must run before ShowMidiObj, which reads end_position. In modes other than fruit and animal
    /// the target stays at the origin and the root is left where it is. Child 2 stays hidden until
    /// a hit shows it.
    /// </summary>
    public void Init(Transform root, DrumMidiData data, EGameMode mode)
    {
        _Root = root;
        _MidiData = data;
        _GameMode = mode;
        _Drum = DrumSignalGet.FromSignal_Note(_MidiData.noteId);
        end_position = CalculationEnd();
        startPos = transform.parent.position;
        root.localScale = new Vector3(3.8f, 3.8f, 3.8f);

        switch (mode)
        {
            case EGameMode.FruitMode:
            case EGameMode.AnimalMode:
                _Root.localPosition = Vector3.zero;
                transform.GetChild(2).gameObject.Hide();
                break;
        }
    }

    private Vector3 CalculationEnd()
    {
        var end = new Vector3();
        switch (_GameMode)
        {
            case EGameMode.FruitMode:
            case EGameMode.AnimalMode:
                // The target is the lane's end anchor raised by 0.04 on y. MidiObj_EndPos needs an
                // entry at this drum's enum value.
                end = new Vector3(MIDIGlobalSetting.MidiObj_EndPos[(int) _Drum].position.x,
                    MIDIGlobalSetting.MidiObj_EndPos[(int) _Drum].position.y + 0.04f,
                    MIDIGlobalSetting.MidiObj_EndPos[(int) _Drum].position.z);
                break;
        }

        return end;
    }

    private void MidiObj_Move()
    {
        // Tween length is the time left until the note is due: a note at 5000 ms with the clock at
        // 3500 ms moves for 1.5 s. Fixed update stepping keeps the tween in step with physics.
        float durationTime = (float) (_MidiData.time / 1000.0 - MidiPlayer.GetInstance().CurrentTime / 1000.0f);
        _Root.DOMove(end_position, durationTime).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed).OnComplete(MidiObj_End);
    }

    private void MidiObj_End()
    {
        isEnd = true;
        if (!isHitted)
        {
            switch (_GameMode)
            {
                case EGameMode.FruitMode:
                case EGameMode.AnimalMode:
                    // The high drag slows the missed note's fall.
                    _Root.gameObject.AddComponent<Rigidbody>().drag = 20;
                    break;
            }
        }
    }

    private void CheckFruit_Miss()
    {
        if (isEnd)
        {
            if (!isHitted)
            {
                end_time += Time.deltaTime;
                // Half a second after arriving without a hit, the note counts as a miss. Clearing
                // isEnd stops this branch from running again.
                if (end_time >= 0.5f)
                {
                    isEnd = false;
                    MIDIGlobalSetting.Cur_MidiIndex++;
                    MIDIGlobalSetting.GameOve_MissCount++;
                    switch (_GameMode)
                    {
                        case EGameMode.FruitMode:

                            FruitGameWindow fg_window =
                                (FruitGameWindow) UIManager.GetInstance().GetWindowByName(
                                    WindowName.FruitGameWindow.ToString());
                            if (fg_window != null)
                            {
                                if (GameManager.Instance.isAB)
                                {
                                    fg_window.ABDanMissHit();
                                }
                                else
                                {
                                    fg_window.MissHit();
                                }
                            }

                            break;
                        case EGameMode.AnimalMode:
                            AnimalGameWindow ag_window =
                                (AnimalGameWindow) UIManager.GetInstance().GetWindowByName(
                                    WindowName.AnimalGameWindow.ToString());
                            if (ag_window != null)
                            {
                                if (GameManager.Instance.isAB)
                                {
                                    ag_window.ABDanMissHit();
                                }
                                else
                                {
                                    ag_window.MissHit();
                                }
                            }

                            break;
                    }

                    if (MacroPara.isMission)
                    {
                        MissionHeadWindow fw = (MissionHeadWindow) UIManager.GetInstance()
                            .GetWindowByName(WindowName.MissionHeadWindow.ToString());
                        if (fw != null)
                        {
                            fw.ShowMiss();
                        }
                    }

                    if (GameManager.Instance.isAB)
                    {
                        MIDIGlobalSetting.List_ABDanShowedMidiObj.Remove(this);
                    }
                    else
                    {
                        MIDIGlobalSetting.List_ShowedMidiObj.Remove(this);
                    }
                }
            }
        }
    }

    void FixedUpdate()
    {
        switch (_GameMode)
        {
            case EGameMode.FruitMode:
            case EGameMode.AnimalMode:
                // Keeps the note's local rotation matched to the game root's world rotation on
                // every physics step.
                _Root.localRotation = GameModeManager._Root.rotation;
                DestroyFruitModle();
                break;
        }
    }

    private void DestroyFruitModle()
    {
        // An unhit note that has dropped to or below the first click-drum anchor is destroyed.
        if (!isHitted && MIDIGlobalSetting.MidiObj_ClickDrum.Count > 0)
        {
            if (_Root.position.y <= MIDIGlobalSetting.MidiObj_ClickDrum[0].position.y)
            {
                Destroy(_Root.gameObject);
            }
        }
    }

    public void HitFruitObj()
    {
        // Turning off gravity stops a note that had already started falling. CheckFruit_AnimeOver
        // then destroys the root once the animation ends.
        isHitted = true;
        MIDIGlobalSetting.Cur_MidiIndex++;
        
        if (GameManager.Instance.isAB)
        {
            MIDIGlobalSetting.List_ABDanShowedMidiObj.Remove(this);
        }
        else
        {
            MIDIGlobalSetting.List_ShowedMidiObj.Remove(this);
        }
        switch (_GameMode)
        {
            case EGameMode.FruitMode:
            case EGameMode.AnimalMode:
                transform.GetChild(2).gameObject.Show();
                if (_Root.GetComponent<Rigidbody>())
                {
                    _Root.GetComponent<Rigidbody>().useGravity = false;
                }

                _Root.GetComponent<Animation>().Play();
                break;
        }
    }


    // Update is called once per frame
    void Update()
    {
        // Nothing here advances while playback is paused or stopped, so the miss timer pauses too.
        if (MIDIGlobalSetting.Midi_State == EMidiState.Play)
        {
            CheckFruit_Miss();

            switch (_GameMode)
            {
                case EGameMode.FruitMode:
                case EGameMode.AnimalMode:
                    CheckFruit_AnimeOver();
                    break;
            }
        }
    }

    private void CheckFruit_AnimeOver()
    {
        if (isHitted && !_Root.GetComponent<Animation>().isPlaying)
        {
            Destroy(_Root.gameObject);
        }
    }

    public void ShowMidiObj()
    {
        if (GameManager.Instance.isAB)
        {
            MIDIGlobalSetting.List_ABDanShowedMidiObj.Add(this);
        }
        else
        {
            MIDIGlobalSetting.List_ShowedMidiObj.Add(this);
        }

        switch (_GameMode)
        {
            case EGameMode.FruitMode:
            case EGameMode.AnimalMode:
                SetFruitStartPos();
                _Root.gameObject.Show();
                MidiObj_Move();
                break;
        }
    }

    private void SetFruitStartPos()
    {
        switch (_GameMode)
        {
            case EGameMode.FruitMode:
            case EGameMode.AnimalMode:
                // If the note is due within Fruit_MoveTime of ResPath.lastTime, it starts part way
                // along the path. rate is that gap divided by the move time: 1 s out of 2 s places
                // it halfway back from the target toward startPos. Otherwise the root keeps its
                // current position.
                if ((_MidiData.time - ResPath.lastTime) / 1000.0 <= ResPath.Fruit_MoveTime)
                {
                    Vector3 startEndLine = end_position - startPos;
                    float rate = (float) ((_MidiData.time - ResPath.lastTime) / 1000.0) / ResPath.Fruit_MoveTime;
                    _Root.position = end_position - rate * startEndLine;
                }

                break;
        }
    }
}
