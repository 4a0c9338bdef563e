/*
 * Drives one falling drum note from its spawn point to the hit position of its drum. Init copies
 * the MIDI note with the user delay applied and picks the target, then ShowFruitGameObject places
 * the object along the path by time left and starts a linear DOTween move timed against the
 * MidiPlayer clock. Each FixedUpdate restarts the move when GameManager.runSpeed changes, counts a
 * miss once the note is 400 ms late, and destroys unhit objects that drop to the floor point.
 * GameManager's showTasteGameObject list and gameProgress are updated on both hit and miss.
 */
using UnityEngine;
using DG.Tweening;
using UnityMidi;

public class FruitGameObject : MonoBehaviour, IMsgReceiver, IMsgSender
{
    //游戏类型
    public LGameMode currentMode;
    //鼓点信号
    public DrumNoteSignal currentDrum;

    //自身Transform
    private Transform tra_root;
    //midi信息
    public MidiFileData midiFileData;
    //判定miss时间
    private float missTime = 400f;
    //移动位置
    private Vector3 posE, posS;
    //是否结束
    private bool bool_end;
    //是否击中
    private bool bool_hit;

    /// <summary>
    /// Per-drum x and y offsets added to the target position, indexed by the drum enum value after
    /// hi-hat variants are merged, so row i applies to the drum whose enum value is i.
    /// </summary>
    private float[,] posOne = new float[9,2]{
        {-0.04f,0.05f},
        {-0.02f,0.05f},
        {-0.01f,0.05f},
        {0f,0.07f},
        {0f,0.07f},
        {0f,0.07f},
        {0.01f,0.07f},
        {0.03f,0.05f},
        {0.03f,0.05f},
    };
    /// <summary>
    /// runSpeed in force when the current tween started; FixedUpdate compares it with the live
    /// value to know when to retime the move.
    /// </summary>
    private float tempSpeed = 1f;

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init(Transform root, MidiFileData data, LGameMode mode)
    {
        tra_root = root;
        midiFileData = new MidiFileData();
        midiFileData.command = data.command;
        midiFileData.dynamics = data.dynamics;
        midiFileData.noteId = data.noteId;
        midiFileData.speed = data.speed;
        // The delay setting shifts the note time and a result below zero is clamped, so a note at
        // 100 ms with a delay of -300 becomes 0 rather than -200.
        midiFileData.time = data.time + Singleton<GameManager>.Instance.voiceSetInfo.delayTime;
        if (midiFileData.time < 0)
        {
            midiFileData.time = 0;
        }
        midiFileData.timeValue = data.timeValue;
        currentMode = mode;
        //获取鼓点
        currentDrum = ValrerelDrumNoteSignal.MIDIFileNoteSignal(midiFileData.noteId);
        // Open and closed hi-hat share the plain HIHAT target, so both index the same gameEndPos
        // entry and posOne row.
        if(currentDrum == DrumNoteSignal.OPENHIHAT || currentDrum == DrumNoteSignal.CLOSEHIHAT){
            currentDrum = DrumNoteSignal.HIHAT;
        }
        //初始位置
        posE = Singleton<GameManager>.Instance.gameEndPos[(int)currentDrum].position;
        //微调
        posE.x = posE.x + posOne[(int)currentDrum, 0];
        posE.y = posE.y + posOne[(int)currentDrum, 1];
        posS = this.transform.parent.position;
        
        //设置缩放比例
        if (mode == LGameMode.TasteMode)
        {
            root.localScale = new Vector3(3.5f, 3.5f, 3.5f);
        }
        else
        {
            root.localScale = new Vector3(3f, 3f, 3f);
        }
        //重置位置
        tra_root.localPosition = Vector3.zero;
    }

    /// <summary>
    /// 显示游戏物体
    /// </summary>
    public void ShowFruitGameObject()
    {       
        //游戏中改变位置
        if (((midiFileData.time - Singleton<GameManager>.Instance.int_lastTime) / 1000d) <= Singleton<GameManager>.Instance.float_moveTime)
        {
            // When the note is already within float_moveTime of int_lastTime, the object starts
            // part way along the path instead of at posS: with a move time of 2 s and 500 ms left
            // the factor is 0.25, putting it a quarter of the distance back from posE. Notes
            // farther away keep the local position reset in Init.
            Vector3 totalDis = posE - posS;
            float speed = (float)((midiFileData.time - Singleton<GameManager>.Instance.int_lastTime) / 1000d) / Singleton<GameManager>.Instance.float_moveTime  ;
            tra_root.position = posE - speed * totalDis;
        }
        tra_root.gameObject.Show();

        MoveFruitGameObject();
    }

    /// <summary>
    /// 物体被击中
    /// </summary>
    public void HitFruitGameObject()
    {
        // Setting bool_hit stops CheckFruitMiss and DestroyFruitGameObject from acting on this
        // note; the gravity switch covers a note that already got a Rigidbody after its move
        // ended.
        bool_hit = true;
        Singleton<GameManager>.Instance.gameProgress++;
        Singleton<GameManager>.Instance.showTasteGameObject.Remove(this);
        if (tra_root.GetComponent<Rigidbody>())
        {
            tra_root.GetComponent<Rigidbody>().useGravity = false;
        }
        Destroy(this.gameObject);
    }
    /// <summary>
    /// 游戏物体移动
    /// </summary>
    private void MoveFruitGameObject()
    {
        // Duration is the time still to go on the player clock divided by runSpeed: a note at 5000
        // ms with the player at 3000 ms and runSpeed 2 gives 1 s. DOMove runs from the current
        // position, so a restart after a speed change continues from where the object is.
        tempSpeed = Singleton<GameManager>.Instance.runSpeed;
        //移动时间
        float moveTime = (float)(midiFileData.time / 1000d - MidiPlayer.GetInstance().CurrentTime / 1000f) / Singleton<GameManager>.Instance.runSpeed;
        tra_root.DOMove(posE, moveTime).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed).OnComplete(MoveEndFunction);
    }
    /// <summary>
    /// 移动完成
    /// </summary>
    private void MoveEndFunction()
    {
        // Marks arrival so FixedUpdate stops retiming and the miss check can start; an unhit note
        // gets a Rigidbody with drag 20 so it falls until DestroyFruitGameObject removes it.
        bool_end = true;

        //非击中增加重力
        if (!bool_hit)
        {
            tra_root.gameObject.AddComponent<Rigidbody>().drag = 20f;
        }
    }

    /// <summary>
    /// 检测是否miss
    /// </summary>
    private void CheckFruitMiss()
    {
        //移动完成
        if (bool_end && !bool_hit)
        {
            //400ms默认miss
            if (MidiPlayer.GetInstance().CurrentTime >= midiFileData.time + missTime)
            {
                // A note at 5000 ms becomes a miss once the player clock reaches 5400 ms; clearing
                // bool_end here makes the miss count only once.
                bool_end = false;
                //进度条
                Singleton<GameManager>.Instance.gameProgress ++;

                // In class mode the selected student's best combo is raised to the running combo
                // before the running combo is reset, so the streak broken by this miss is kept.
                if (Singleton<GameManager>.Instance.bool_class)
                {
                    //如果miss后，设置人气度
                    Singleton<GameManager>.Instance.classRankDic[Singleton<GameManager>.Instance.selectToken].miss += 1;
                    if(Singleton<GameManager>.Instance.classRankDic[Singleton<GameManager>.Instance.selectToken].currentCombo > Singleton<GameManager>.Instance.classRankDic[Singleton<GameManager>.Instance.selectToken].combo)
                    {
                        Singleton<GameManager>.Instance.classRankDic[Singleton<GameManager>.Instance.selectToken].combo = Singleton<GameManager>.Instance.classRankDic[Singleton<GameManager>.Instance.selectToken].currentCombo;
                    }
                    Singleton<GameManager>.Instance.classRankDic[Singleton<GameManager>.Instance.selectToken].currentCombo = 0;                   
                }
                // Only taste and promotion modes have a window to notify; other modes just count
                // the miss.
                switch (currentMode)
                {
                    case LGameMode.TasteMode:
                        TasteGameWindow tasteWindow = (TasteGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.TasteGameWindow.ToString());
                        if (tasteWindow != null)
                        {
                            tasteWindow.MissHit();
                        }
                        break;
                    case LGameMode.PromotionMode:
                        PromotionGameWindow promWindow = (PromotionGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.PromotionGameWindow.ToString());
                        if (promWindow != null)
                        {
                            promWindow.MissHit();
                        }
                        break;
                }
                //move列表移除
                Singleton<GameManager>.Instance.showTasteGameObject.Remove(this);
            }
        }
    }

    private void FixedUpdate()
    {
        //改变移动速度
        if(tempSpeed != Singleton<GameManager>.Instance.runSpeed && !bool_end)
        {
            // On a speed change before arrival the running tween is killed and restarted with a
            // duration recomputed from the new runSpeed; this happens only while no Rigidbody is
            // attached.
            tempSpeed = Singleton<GameManager>.Instance.runSpeed;
            //动画重新移动
            if (tra_root.GetComponent<Rigidbody>() == null)
            {
                // 移除刚体
                Destroy(tra_root.GetComponent<Rigidbody>());
                tra_root.DOKill();
                MoveFruitGameObject();
            }
        }

        //自身toTarget.rotation重置
        tra_root.transform.localRotation = GameSceneFuction.tra_Root.transform.rotation;
        //判断是否miss
        if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Play)
        {
            CheckFruitMiss();
        }
        //销毁
        DestroyFruitGameObject();
    }

    /// <summary>
    /// 销毁游戏物体 如果到最下面没有进行打击。移除出来的游戏物体
    /// </summary>
    private void DestroyFruitGameObject()
    {
        // Only the first gameFruit entry is used as the floor height; an unhit object at or below
        // it is destroyed, and with an empty list nothing is removed here.
        if (!bool_hit && Singleton<GameManager>.Instance.gameFruit.Count > 0)
        {
            //不同创建物体 ，只填了一个位置点。
            if (tra_root.position.y <= Singleton<GameManager>.Instance.gameFruit[0].position.y)
            {
                Destroy(tra_root.gameObject);
            }
        }
    }

}
