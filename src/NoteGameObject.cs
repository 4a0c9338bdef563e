/*
 * A spawned drum note that waits for a hit or times out as a miss. Init copies the note data,
 * shifts it by the player's delay setting and picks a prefab path; FixedUpdate then counts a miss
 * once playback passes the note time plus missTime, unless HitGameObject came first. Either
 * outcome spawns a colored copy of the prefab under the root, updates GameManager's progress and
 * scores and the game window, and removes the object from GameManager.allDrumGameObject. NotRecord
 * keeps the outcome out of scoring.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// desc:生成新的音符节点，并进行存储输入性回传
/// </summary>
public class NoteGameObject : MonoBehaviour,IMsgSender,IMsgReceiver
{
    public Transform tra_root;
    public MidiNoteInfo midiNoteInfo;
    public DrumNoteSignal currentDrum;


	
	bool bool_end = false;

    private bool bool_record = true;
	
	//毫秒
	private float missTime = 400f;
	private string prefabPath;
	private Color HittedColor = new Color(0f,0.4705882f,0f,1f);
	private Color MissColor = new Color(0.6901961f, 0f, 0f, 1f);

	private Dictionary<DrumNoteSignal, int> condition = new Dictionary<DrumNoteSignal, int>();
	public void Init(Transform root,MidiNoteInfo data)
	{
		tra_root = root;
		// Works on a copy so that the delay shift does not change the shared note data.
		midiNoteInfo = data.CopySelf ();
		midiNoteInfo.startTime = midiNoteInfo.startTime + 
			Singleton<GameManager>.Instance.voiceSetInfo.delayTime;
		// A negative delay cannot move a note before 0.
		if (midiNoteInfo.startTime < 0)
			midiNoteInfo.startTime = 0;


		// Init can run only once per object, since a second Add of these keys throws.
		condition.Add (DrumNoteSignal.KICK, 1);
		condition.Add (DrumNoteSignal.TOM1, 1);
		condition.Add (DrumNoteSignal.TOM2, 1);
		condition.Add (DrumNoteSignal.TOM3, 1);
		condition.Add (DrumNoteSignal.SNARE, 1);

		// Open and closed hi-hat are both stored as HIHAT in currentDrum.
		if (data.MidiNoteSignal == DrumNoteSignal.OPENHIHAT || data.MidiNoteSignal == DrumNoteSignal.CLOSEHIHAT) {
			currentDrum = DrumNoteSignal.HIHAT;
		} else {
			currentDrum = data.MidiNoteSignal;
		}

		HandlePrefabPath ();
	}
    public void NotRecord()
    {
        bool_record = false;
    }
	void FixedUpdate()
	{
		if (Singleton<GameManager>.Instance.currentMidiState != MidiState.Play)
			return;

		// bool_end is set by both outcomes, so a resolved note is not missed again.
		if (bool_end)
			return;
		//miss掉
		if (UnityMidi.MidiPlayer.GetInstance().CurrentTime >= midiNoteInfo.startTime  + missTime) {
			MissGameObject ();
		}
	}
	public void MissGameObject()
	{
		// Set first so that FixedUpdate stops checking.
		bool_end = true;
		GameObject obj = Resources.Load(prefabPath, typeof(GameObject)) as GameObject;
		GameObject copyItem = GameObject.Instantiate(obj) as GameObject;
		copyItem.transform.SetParent(tra_root);
		copyItem.transform.localScale = Vector3.one;
		copyItem.transform.localPosition = Vector3.zero;
		copyItem.GetComponent<Image> ().color = MissColor;

		if (copyItem.transform.childCount > 0) {
			copyItem.HideChild ();
		}
        if (bool_record)
        {
            Singleton<GameManager>.Instance.gameProgress++;

            if (Singleton<GameManager>.Instance.bool_class)
            {
                Singleton<GameManager>.Instance.classRankDic[Singleton<GameManager>.Instance.selectToken].miss++;

                // The best combo is saved before the current run is reset.
                if (Singleton<GameManager>.Instance.classRankDic[Singleton<GameManager>.Instance.selectToken].currentCombo > Singleton<GameManager>.Instance.classRankDic[Singleton<GameManager>.Instance.selectToken].combo)
                {
                    Singleton<GameManager>.Instance.classRankDic[Singleton<GameManager>.Instance.selectToken].combo = Singleton<GameManager>.Instance.classRankDic[Singleton<GameManager>.Instance.selectToken].currentCombo;
                }

                Singleton<GameManager>.Instance.classRankDic[Singleton<GameManager>.Instance.selectToken].currentCombo = 0;
            }

            DrumGameWindow instance = (DrumGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.DrumGameWindow.ToString());
            if (instance != null)
            {
                instance.MissHit();
            }
        }
      
		
		Singleton<GameManager>.Instance.allDrumGameObject.Remove (this);
	}
	public void HitGameObject(int state)
	{
		bool_end = true;
		GameObject obj = Resources.Load(prefabPath, typeof(GameObject)) as GameObject;
		GameObject copyItem = GameObject.Instantiate(obj) as GameObject;
		copyItem.transform.SetParent(tra_root);
		copyItem.transform.localScale = Vector3.one;
		copyItem.transform.localPosition = Vector3.zero;
		copyItem.GetComponent<Image> ().color = HittedColor;
		if (copyItem.transform.childCount > 0) {
			copyItem.HideChild();
		}
        if (bool_record)
        {
            DrumGameWindow instance = (DrumGameWindow)UIManager.GetInstance().GetWindowByName(WindowName.DrumGameWindow.ToString());
            Singleton<GameManager>.Instance.gameProgress++;
            // State 1 reports a perfect hit and 2 a good hit; other states only add progress.
            if (state == 1)
            {
                if (instance != null)
                {
                    instance.PerfectHit();
                }
            }
            else if (state == 2)
            {
                if (instance != null)
                {
                    instance.GoodHit();
                }
            }
        }

		Singleton<GameManager>.Instance.allDrumGameObject.Remove (this);
    }
	/// <summary>
	/// 不同的音符分配到不同的图片上
	/// </summary>
	void HandlePrefabPath()
	{
		// Starts from the directory part of the note's prefab path; a path without '/' makes
		// Substring throw.
		prefabPath = midiNoteInfo.prefabPath.Substring (0, midiNoteInfo.prefabPath.LastIndexOf ("/"));
		if (condition.ContainsKey (midiNoteInfo.MidiNoteSignal)) {
			// bool_part is read from HandleDrumSpectrum when Init runs, so it reflects the latest
			// build.
			if (Singleton<HandleDrumSpectrum>.Instance.bool_part && midiNoteInfo.MidiNoteSignal == DrumNoteSignal.KICK) {
				if(midiNoteInfo.midiNoteType == DrumNoteType.WholeNote) {
					prefabPath = ResoursePath.Prefab_Drum + "kick/1";
				} else if (midiNoteInfo.midiNoteType == DrumNoteType.HalfNote) {
					prefabPath = ResoursePath.Prefab_Drum + "other/downhalf";
				}else{
					prefabPath = ResoursePath.Prefab_Drum + "other/downNoteHead";
				}
			} else {
				if(midiNoteInfo.midiNoteType == DrumNoteType.WholeNote) {
					// Outside the split-kick case, any sideStick other than 1 selects side/1
					// whatever the note length.
					if (midiNoteInfo.sideStick == 1) {
						prefabPath = ResoursePath.Prefab_Drum + "tom123/1";
					}else{
						prefabPath = ResoursePath.Prefab_Drum + "side/1";
					}
				}else if(midiNoteInfo.midiNoteType == DrumNoteType.HalfNote) {
					if (midiNoteInfo.sideStick == 1) {
						prefabPath = ResoursePath.Prefab_Drum + "other/half";
					}else{
						prefabPath = ResoursePath.Prefab_Drum + "side/1";
					}
				}else{
					if (midiNoteInfo.sideStick == 1) {
						prefabPath = ResoursePath.Prefab_Drum + "other/noteHead";
					}else{
						prefabPath = ResoursePath.Prefab_Drum + "side/1";
					}
				}
			}
		} else {
			//其他打击器
			if (midiNoteInfo.sideStick == 1) {
				prefabPath = prefabPath + "/1";
			}else{
				prefabPath = ResoursePath.Prefab_Drum + "side/1";
			}
		}
	}
}
