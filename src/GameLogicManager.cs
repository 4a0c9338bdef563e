/*
 * Judges drum hits against MIDI playback time and releases queued fruit and bar-line objects for
 * the taste, promotion and drum lesson modes. ShowTasteMode moves the head of GameManager's queued
 * lists into view once playback is within float_moveTime of each item's time. A hit enters through
 * HitDrumNoteSignal, or through HitDrumClass when it comes from a device in a class. HitDrum
 * animates the pad and judges the first shown fruit on that drum, while HitDrumNote judges the
 * first matching bar note. Both judging paths use the same millisecond windows held in the fields
 * below and, in class mode, add to the rank entry of a token.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityMidi;

/// <summary>
/// 不同模式下的逻辑处理
/// </summary>
public class GameLogicManager : Singleton<GameLogicManager>,IMsgReceiver,IMsgSender
{
    /// <summary>
    /// Filled by Init and not read anywhere else in this class.
    /// </summary>
    public Sprite[] GoldCoinList;
    public Sprite[] ComboNumberList;
    public Sprite[] GameOverNumberList;
    /// <summary>
    /// Starts as None, for which HitDrumNoteSignal ignores every hit until a mode is set.
    /// </summary>
    public LGameMode currentMode = LGameMode.None;

    /// <summary>
    /// Timing windows in milliseconds, applied to offset = note time minus playback time, so a
    /// positive offset means the pad was struck early. Offsets in (0, 50) and (-300, 0] are
    /// perfect, offsets in (-400, -300] are good, and anything else is a miss that scores nothing.
    /// Example: a note at 10000 with playback at 10350 gives -350, which is a good hit.
    /// </summary>
    public float float_early = 50;
    public float float_perfectTime = -300;
    public float float_goodTime = -400;
    
    /// <summary>
    /// 刷新控制
    /// </summary>
    public void Init()
    {
        // Resources.LoadAll returns an empty array rather than null when a folder holds no
        // sprites.
        GoldCoinList = Resources.LoadAll<Sprite>("Image/Coin");
        ComboNumberList = Resources.LoadAll<Sprite>("Image/Num");
        GameOverNumberList = Resources.LoadAll<Sprite>("Image/Score");
    }

    /// <summary>
    /// 体验课窗口控制
    /// </summary>
    public void ShowTasteMode()
    {
        var allTasteGameObject = GameManager.Instance.allTasteGameObject;
        var barLineGameObject = GameManager.Instance.barLineGameObject;
        
        // Only the head of each list is checked, and at most one item per list is released per
        // call. The lists must therefore be ordered by time, and a late call releases a backlog
        // one item at a time.
        if (allTasteGameObject.Count > 0)
        {
            //显示
            double currentTime = MidiPlayer.GetInstance().CurrentTime / 1000f;
            if (currentTime >
                allTasteGameObject[0].midiFileData.time / 1000d - GameManager.Instance.float_moveTime)
            {
                // Moving the object into showTasteGameObject is what makes it judgeable by
                // HitDrum.
                GameManager.Instance.showTasteGameObject.Add(allTasteGameObject[0]);
                allTasteGameObject[0].ShowFruitGameObject();
                allTasteGameObject.Remove(allTasteGameObject[0]);
                
                if (GameManager.Instance.bool_class)
                {
                    var drumInfoListAll = GameManager.Instance.drumInfoListAll;

                    // In class mode, each inner drum list gives up its first entry in step with
                    // every released fruit. Index 0 is read without a count check, so each list
                    // must still hold an entry at this point.
                    for (int i = 0; i < drumInfoListAll.Count; i++)
                    {
                        var drumInfoList = drumInfoListAll[i];
                        drumInfoList[0].ShowGameObject();
                        drumInfoList.Remove(drumInfoList[0]);
                    }
                }
            }
        }

        if (barLineGameObject.Count > 0)
        {
            double time = MidiPlayer.GetInstance().CurrentTime / 1000f;
            // Bar lines use the same lead-time rule, timed from their startTime.
            if (time > barLineGameObject[0].currentInfo.startTime / 1000d - GameManager.Instance.float_moveTime)
            {
                barLineGameObject[0].StartMoveGamebject();
                barLineGameObject.Remove(barLineGameObject[0]);
            }
        }
    }
    
    /// <summary>
    /// 打击鼓皮小节音符检测
    /// </summary>
    public void HitDrumNoteSignal(DrumNoteSignal drum)
    {
        // Drum and promotion modes judge both the fruit and the bar note on the pad, and taste
        // mode judges fruit only. None and any other mode do nothing.
        switch (currentMode)
        {
            case LGameMode.DrumMode:
                HitDrum(drum, LGameMode.DrumMode);
                HitDrumNote(drum);
                break;
            //奖励模式
            case LGameMode.PromotionMode:
                HitDrum(drum, LGameMode.PromotionMode);
                HitDrumNote(drum);
                break;
            case LGameMode.TasteMode:
                HitDrum(drum, LGameMode.TasteMode);
                break;
        }
    }
    
    /// <summary>
    /// 打击鼓皮小节音符判断
    /// </summary>
    /// <param name="drum"></param>
    private void HitDrumNote(DrumNoteSignal drum)
    {
        // Only the first note object on this drum is judged, even if several match, and no object
        // is removed from the list here.
        for (int i = 0; i < GameManager.Instance.allDrumGameObject.Count; i++)
        {
            if(GameManager.Instance.allDrumGameObject[i].currentDrum == drum)
            {
                HitDrumNoteTime(GameManager.Instance.allDrumGameObject[i]);
                break;
            }
        }
    }
    
    /// <summary>
    /// 鼓皮小节音符时间
    /// </summary>
    /// <param name="currentObject"></param>
    private void HitDrumNoteTime(NoteGameObject currentObject)
    {
        var currentTime = (float)(currentObject.midiNoteInfo.startTime - MidiPlayer.GetInstance().CurrentTime);
        
        //小节线增加校正信息
        if (currentMode == LGameMode.DrumMode && currentTime > float_goodTime && currentTime < float_early)
        {
            var info = new CorrectionInfo();
            info.noteId = currentObject.midiNoteInfo.noteId;
            info.time = currentObject.midiNoteInfo.startTime;
            
            if (GameManager.Instance.bool_class)
            {
                // In class mode the entry goes to the selected token's rank entry instead of the
                // shared list, so that token must already be a key.
                GameManager.Instance.classRankDic[GameManager.Instance.selectToken].correct.Add(info);
            }
            else
            {
                GameManager.Instance.correctionInfoList.Add(info);
            }
        }
        
        // On the early side only the narrow float_early window counts, and every early hit that
        // counts is a perfect.
        if (currentTime > 0)
        {
            if (currentTime < float_early)
            {
                currentObject.HitGameObject(1);
                
                // Class scoring here applies only in drum mode; promotion mode hits are shown but
                // not tallied.
                if (GameManager.Instance.bool_class && currentMode == LGameMode.DrumMode)
                {
                    // A perfect adds 2 to both the score and the perfect tally, while a good adds
                    // 1 to each. Combo rises by 1 either way and is never reset in this class.
                    GameManager.Instance.classRankDic[GameManager.Instance.selectToken].score += 2;
                    GameManager.Instance.classRankDic[GameManager.Instance.selectToken].perfect += 2;
                    GameManager.Instance.classRankDic[GameManager.Instance.selectToken].currentCombo += 1;
                }
            }
        }
        else
        {
            // On the late side, offsets from 0 down to just above -300 are perfect.
            if (currentTime > float_perfectTime)
            {
                currentObject.HitGameObject(1);
                
                if (GameManager.Instance.bool_class && currentMode == LGameMode.DrumMode)
                {
                    GameManager.Instance.classRankDic[GameManager.Instance.selectToken].score += 2;
                    GameManager.Instance.classRankDic[GameManager.Instance.selectToken].perfect += 2;
                    GameManager.Instance.classRankDic[GameManager.Instance.selectToken].currentCombo += 1;
                }
            }
            else if (currentTime > float_goodTime)
            {
                // State 2 marks a good hit for the note object.
                currentObject.HitGameObject(2);
                
                if (GameManager.Instance.bool_class && currentMode == LGameMode.DrumMode)
                {
                    GameManager.Instance.classRankDic[GameManager.Instance.selectToken].score += 1;
                    GameManager.Instance.classRankDic[GameManager.Instance.selectToken].good += 1;
                    GameManager.Instance.classRankDic[GameManager.Instance.selectToken].currentCombo += 1;
                }
            }
        }
    }

    /// <summary>
    /// 班级打击鼓片判定
    /// </summary>
    /// <param name="drum"></param>
    /// <param name="deviceId"></param>
    public void HitDrumClass(DrumNoteSignal drum, string deviceId)
    {
        // This initial value is replaced by the device's token, and an unregistered device ends
        // the call with no effect.
        string token = GameManager.Instance.selectToken;
        
        if (GameManager.Instance.classDeviceDic.ContainsKey(deviceId))
        {
            token = GameManager.Instance.classDeviceDic[deviceId].token;
        }
        else
        {
            return;
        }
        
        // The selected player's device reuses the normal mode path, so its hits also animate the
        // pads and judge fruit.
        if (token == GameManager.Instance.selectToken)
        {
            HitDrumNoteSignal(drum);
        }
        else
        {
            // Other players are judged only against their own shown drum info list, with no pad
            // animation and no check of currentMode. Their token must be a key in drumShowInfoDic.
            var list = GameManager.Instance.drumShowInfoDic[token];
            
            for (int i = 0; i < list.Count; i++)
            {
                var classInfo = list[i];
                if (classInfo.currentDrum == drum)
                {
                    var time = (float)(classInfo.currentNoteInfo.time - MidiPlayer.GetInstance().CurrentTime);

                    // Here correction entries depend on bool_barline rather than on the mode, and
                    // they always go to this token's rank entry.
                    if (GameManager.Instance.bool_barline &&
                        time > float_goodTime && time < float_early)
                    {
                        var info = new CorrectionInfo();
                        info.noteId = classInfo.currentNoteInfo.noteId;
                        info.time = classInfo.currentNoteInfo.time;

                        GameManager.Instance.classRankDic[token].correct.Add(info);
                    }
                    
                    // The windows and scores match HitDrumNoteTime. Example: an offset of 30 is
                    // perfect, -320 is good, and -450 is ignored.
                    if (time > 0)
                    {
                        if (time < float_early)
                        {
                            GameManager.Instance.classRankDic[token].perfect += 2;
                            GameManager.Instance.classRankDic[token].score += 2;
                            GameManager.Instance.classRankDic[token].currentCombo += 1;
                            
                            classInfo.HitGameObject();
                        }
                    }
                    else
                    {
                        if (time > float_perfectTime)
                        {
                            GameManager.Instance.classRankDic[token].perfect += 2;
                            GameManager.Instance.classRankDic[token].score += 2;
                            GameManager.Instance.classRankDic[token].currentCombo += 1;

                            classInfo.HitGameObject();
                        }
                        else if (time > float_goodTime)
                        {
                            GameManager.Instance.classRankDic[token].good += 1;
                            GameManager.Instance.classRankDic[token].score += 1;
                            GameManager.Instance.classRankDic[token].currentCombo += 1;

                            classInfo.HitGameObject();
                        }
                    }
                    // Stops at the first info on this drum, whether or not the hit fell inside a
                    // window.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 打击鼓片
    /// </summary>
    private void HitDrum(DrumNoteSignal drum, LGameMode mode)
    {
        // The enum value is used directly as an index into gameFruit, so its values must stay
        // within that array.
        var drumMode = (int)drum;
        //鼓皮变化
        GetDrumChange(drumMode, mode);
        
        // Only the earliest shown fruit on this drum is judged; a miss there does not fall through
        // to later fruit.
        for (int i = 0; i < GameManager.Instance.showTasteGameObject.Count; i++)
        {
            if (GameManager.Instance.showTasteGameObject[i].currentDrum == drum)
            {
                HitFruitGameObjectTime(GameManager.Instance.showTasteGameObject[i], mode);
                break;
            }
        }
    }

    /// <summary>
    /// 鼓皮图片变化
    /// </summary>
    /// <param name="signal"></param>
    /// <param name="objMode"></param>
    private void GetDrumChange(int signal, LGameMode objMode)
    {
        var scale = 1f;
        switch (objMode)
        {
            //体验课
            case LGameMode.TasteMode:
                scale = 1f;

                // Killing running tweens first makes a quick second hit restart the pop from 0.85
                // rather than compete with an unfinished tween.
                DOTween.Kill(GameManager.Instance.gameFruit[signal]);
                
                GameManager.Instance.gameFruit[signal].localScale = new Vector3(0.85f, 0.85f, 0.85f);
                // Scales back to full size over 0.2 s on the fixed update step.
                GameManager.Instance.gameFruit[signal].DOScale(new Vector3(scale, scale, scale), 0.2f).SetUpdate(UpdateType.Fixed);
                
                var gameWindow = (TasteGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.TasteGameWindow.ToString());
                if (gameWindow != null)
                {
                    gameWindow.HitDrumAnimation(signal);
                }
                break;
            //奖励模式
            case LGameMode.PromotionMode:
                // Promotion pads rest at 0.84 and dip to 0.73 on a hit.
                scale = 0.84f;
                
                DOTween.Kill(GameManager.Instance.gameFruit[signal]);
                
                GameManager.Instance.gameFruit[signal].localScale = new Vector3(0.73f, 0.73f, 0.73f);
                GameManager.Instance.gameFruit[signal].DOScale(new Vector3(scale, scale, scale), 0.2f).SetUpdate(UpdateType.Fixed);
                
                var promotion = (PromotionGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.PromotionGameWindow.ToString());
                if (promotion != null)
                {
                    promotion.HitDrumAnime(signal);
                }
                break;
            //鼓手课
            case LGameMode.DrumMode:
                // Drum mode has no pad animation.
                scale = 1;
                break;
        }
    }

    /// <summary>
    /// 打击果实游戏物体时间
    /// </summary>
    private void HitFruitGameObjectTime(FruitGameObject param, LGameMode mode)
    {
        var currentTime = (float)(param.midiFileData.time - MidiPlayer.GetInstance().CurrentTime);
        
        //小节线增加校正信息
        if (GameManager.Instance.bool_barline && currentTime > float_goodTime && currentTime < float_early)
        {
            var info = new CorrectionInfo();
            info.noteId = param.midiFileData.noteId;
            info.time = param.midiFileData.time;
            
            if (GameManager.Instance.bool_class)
            {
                GameManager.Instance.classRankDic[GameManager.Instance.selectToken].correct.Add(info);
            }
            else
            {
                GameManager.Instance.correctionInfoList.Add(info);
            }
        }
        
        if (currentTime > 0)
        {
            if (currentTime < float_early)
            {
                HitFruitGameObjectEffect(param, mode);
                
                // Fruit hits score in class mode whatever the mode, using the same rule of 2 for a
                // perfect and 1 for a good.
                if (GameManager.Instance.bool_class)
                {
                    GameManager.Instance.classRankDic[GameManager.Instance.selectToken].score += 2;
                    GameManager.Instance.classRankDic[GameManager.Instance.selectToken].perfect += 2;
                    GameManager.Instance.classRankDic[GameManager.Instance.selectToken].currentCombo += 1;
                }
            }
        }
        else
        {
            if (currentTime > float_perfectTime)
            {
                HitFruitGameObjectEffect(param, mode);
                
                if (GameManager.Instance.bool_class)
                {
                    GameManager.Instance.classRankDic[GameManager.Instance.selectToken].score += 2;
                    GameManager.Instance.classRankDic[GameManager.Instance.selectToken].perfect += 2;
                    GameManager.Instance.classRankDic[GameManager.Instance.selectToken].currentCombo += 1;
                }
            }
            else if (currentTime > float_goodTime)
            {
                // Passing 2 shows the good effect instead of the perfect one.
                HitFruitGameObjectEffect(param, mode, 2);
                
                if (GameManager.Instance.bool_class)
                {
                    GameManager.Instance.classRankDic[GameManager.Instance.selectToken].score += 1;
                    GameManager.Instance.classRankDic[GameManager.Instance.selectToken].good += 1;
                    GameManager.Instance.classRankDic[GameManager.Instance.selectToken].currentCombo += 1;
                }
            }
        }
    }

    /// <summary>
    /// Marks the fruit as hit and shows the perfect (state 1) or good (state 2) effect in the open
    /// mode window. Other states, and drum mode, show no window effect.
    /// </summary>
    private void HitFruitGameObjectEffect(FruitGameObject param, LGameMode mode, int state = 1)
    {
        // The effect slot comes from the note id, not from the pad that was struck.
        var drum = Convert.ToInt32(ValrerelDrumNoteSignal.MIDIFileNoteSignal(param.midiFileData.noteId));
        // Signal values 9 and 10 (open and closed hi-hat) share the window effect slot of value 1.
        if (drum == 9 || drum == 10)
        {
            drum = 1;
        }
        
        param.HitFruitGameObject();
        
        switch (mode)
        {
            //体验课
            case LGameMode.TasteMode:
                // A missing window is skipped, so in that case only the fruit itself reacts.
                var gameWindow = (TasteGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.TasteGameWindow.ToString());
                if (gameWindow != null)
                {
                    if (state == 1)
                        gameWindow.PerfectHit(drum);
                    else if (state == 2)
                    {
                        gameWindow.GoodHit(drum);
                    }
                }
                break;
            //奖励模式
            case LGameMode.PromotionMode:
                var promotion = (PromotionGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.PromotionGameWindow.ToString());
                if (promotion != null)
                {
                    if (state == 1)
                        promotion.PerfectHit(drum);
                    else if (state == 2)
                    {
                        promotion.GoodHit(drum);
                    }
                }
                break;
        }
    }
}
