/*
 * Shows a song's drum score with each note colored by whether the player hit it. InitData picks
 * the song, speed and hit list by mode. Modes 1 and 2 take an id from the caller and either use a
 * per-id cache or fetch the list, which arrives through ServerInfo. Other modes take the list from
 * the caller or the game manager. CreateCorrectPage makes sure the MIDI file is local,
 * LoadMidiInfo parses it into lines, and CreatePreviewNote builds bars, notes and marks under the
 * grid. A note's overlay is green when BoolCorrection finds a matching hit and red otherwise.
 */
using System;
using System.Collections.Generic;
using LitJson;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 纠错
/// </summary>
public class ErrorCorrectionWindow: BaseUIWindow
{
	private GameObject btn_close;
	private Scrollbar bar;
	private Transform tra_par;

	/// <summary>
	/// Mode given as the first InitData parameter. Only modes 1 and 2 go through the server caches.
	/// </summary>
	private int int_currentType = 1;
	private int int_currentId = 1;  //1:线上 2：作业 3：改动测试的Id
	private string int_currentSongId = "0";
	private int int_speed = -1;


	private List<CorrectionInfo> correctionInfoList = new List<CorrectionInfo> ();
	public List<EveryLineInfo> everyLineList;


	/// <summary>
	/// Only the keys are read: these five signals get the note heads chosen in HandlePrefabPath,
	/// and the value 1 is never used.
	/// </summary>
	private Dictionary<DrumNoteSignal,int> condition = new Dictionary<DrumNoteSignal, int>();
	/// <summary>
	/// Per-id caches of hit lists from the server, one for mode 1 and one for mode 2. Both are
	/// emptied when the login token changes.
	/// </summary>
	private Dictionary<int,List<CorrectionInfo>> normalCorrect = new Dictionary<int, List<CorrectionInfo>>();
	private Dictionary<int,List<CorrectionInfo>> homeworkCorrect = new Dictionary<int, List<CorrectionInfo>>();




	/// <summary>
	/// Overlay tint for a note matched in the hit list (dark green). MissColor (dark red) marks
	/// every other note.
	/// </summary>
	private Color HittedColor = new Color(0f/255f,120f/255f,0f/255f);
	private Color MissColor = new Color(176f/255f,0f/255f,0f/255f,255f/255f);

	/// <summary>
	/// Token the caches belong to. It starts empty, so the first InitData with a non-empty token
	/// clears both caches.
	/// </summary>
	private string tempToken = string.Empty;

	public ErrorCorrectionWindow ()
	{
	}

	// Use this for initialization
	void Awake ()
	{
		CurrentUIType.uiWindowType = UIWindowType.Fixed;
		// InitData is reached through the dispatcher under this window's name.
		MsgDispatcher.RegisterEvent (this, WindowName.ErrorCorrectionWindow, "InitData", InitData);
		btn_close = transform.Find ("close").gameObject;
		bar = transform.Find ("Scrollbar").GetComponent<Scrollbar> ();
		tra_par = transform.Find ("window/grid");

		condition.Add (DrumNoteSignal.KICK, 1);
		condition.Add (DrumNoteSignal.TOM1, 1);
		condition.Add (DrumNoteSignal.TOM2, 1);
		condition.Add (DrumNoteSignal.TOM3, 1);
		condition.Add (DrumNoteSignal.SNARE, 1);

		EventTriggerListener.Get (btn_close).onUp = delegate(GameObject go) {
			CloseUIWindow ();
		};

	}

	public void InitData(object[] param){
		// A different logged-in user invalidates both caches.
		if (tempToken != Singleton<GameManager>.Instance.userInfo.token) {
			normalCorrect.Clear ();
			homeworkCorrect.Clear ();
			tempToken = Singleton<GameManager>.Instance.userInfo.token;
		}


		// The old score is cleared before any branch rebuilds it.
		GameObjectExtension.DestroyChild (tra_par.gameObject);
		// Modes 1 and 2 expect [mode, id, songId, speed]. Mode 3 expects [mode, list of hits].
		// Mode 4 and any other value read everything from the game manager.
		int_currentType = (int)param [0];
		if (int_currentType == 1) {
			int_currentId = (int)param [1];
			int_currentSongId = param [2].ToString();
			int_speed = (int)param [3];


			// A cached list skips the request. Otherwise the page is built later by ServerInfo.
			if (normalCorrect.ContainsKey (int_currentId)) {
				correctionInfoList = normalCorrect [int_currentId];
				CreateCorrectPage ();
			} else {
				// ServerInfo reads int_currentType and int_currentId when the reply comes, so a
				// reply is passed on only while the same item is still open.
				int requestId = int_currentId;
				MidaFenGameNet.GetInstance ().CorrectInfo (1, int_currentId, (data) => {
					if (int_currentType == 1 && int_currentId == requestId) {
						ServerInfo (data);
					}
				});
			}

		} else if (int_currentType == 2) {
			int_currentId = (int)param [1];
			int_currentSongId = param [2].ToString();
			int_speed = (int)param [3];


			if (homeworkCorrect.ContainsKey (int_currentId)) {
				correctionInfoList = homeworkCorrect [int_currentId];
				CreateCorrectPage ();
			} else {
				// Same guard as in mode 1, for the homework cache.
				int requestId = int_currentId;
				MidaFenGameNet.GetInstance ().CorrectInfo (2, int_currentId, (data) => {
					if (int_currentType == 2 && int_currentId == requestId) {
						ServerInfo (data);
					}
				});
			}
		} else if(int_currentType==3){
			int_currentSongId = Singleton<GameManager>.Instance.currentSongInfo.songId;
			int_speed = Singleton<GameManager>.Instance.currentSongInfo.songSpeed;
			correctionInfoList = (List<CorrectionInfo>)param [1];
			CreateCorrectPage ();
		}else if(int_currentType==4){
			correctionInfoList = Singleton<GameManager>.Instance.correctionInfoList;
			int_currentSongId = Singleton<GameManager>.Instance.currentSongInfo.songId;
			int_speed = Singleton<GameManager>.Instance.currentSongInfo.songSpeed;
			CreateCorrectPage ();
		}
		else {
			// Any other mode uses the practice song's id and the game manager's speed.
			correctionInfoList = Singleton<GameManager>.Instance.correctionInfoList;
			int_currentSongId = Singleton<GameManager>.Instance.praticeSong.songId.ToString ();
			int_speed = Singleton<GameManager>.Instance.speed;
			CreateCorrectPage ();
		}
	}

	void CreateCorrectPage(){
		// The wait window opened here is closed only in the completion callback set up in
		// LoadMidiInfo.
		CommonInterface.GetInstance ().OpenWaitWindow ();
		CommonInterface.GetInstance ().ResetWaitWindow ();
		// When BoolUpdateVoice reports that the song needs fetching, loading waits for the
		// download. Otherwise the local file is read at once. Example: song id 57 gives
		// midiFilePathLocal + "57.ldmid".
		if (Singleton<AliYunManager>.Instance.BoolUpdateVoice (int_currentSongId.ToString(),2)) {
			Singleton<AliYunManager>.Instance.DownLoadUpdateFile (delegate {
				string fileName = Singleton<AliYunManager>.Instance.midiFilePathLocal + int_currentSongId+ ".ldmid";
				LoadMidiInfo(fileName);
			});
		} else {
			string fileName = Singleton<AliYunManager>.Instance.midiFilePathLocal + int_currentSongId + ".ldmid";
			LoadMidiInfo (fileName);
		}
	}

	void LoadMidiInfo(string fileName){
		// If an .ogg file exists for the song, -1 replaces the stored speed passed to the MIDI
		// loader.
		if (Singleton<AliYunManager>.Instance.BoolExistOGG (int_currentSongId + ".ogg")) {
			int_speed = -1;
		}
		// 加载Midi数据
		UnityMidi.MidiPlayer.GetInstance ().LoadMidiData (fileName ,int_speed,delegate {
			// bool_correction is held true only while notes are extracted into lines. It is reset
			// before the wait window closes.
			Singleton<HandleDrumSpectrum>.Instance.bool_correction = true;
			UnityMidi.MidiPlayer.GetInstance ().ValrerelMidiFile ();
			// Lines are laid out between the drum start and end x positions from MidiNoteConfig.
			everyLineList = Singleton<HandleDrumSpectrum>.Instance.ElicitAllLineNote (new float[3], MidiNoteConfig.drumPosXS, MidiNoteConfig.drumPosXE);
			CreatePreviewNote ();
			Singleton<HandleDrumSpectrum>.Instance.bool_correction = false;
			UIManager.GetInstance().CloseUIWindows(WindowName.WaitWindow.ToString());
		});
	}

	void CreatePreviewNote(){
		for (int i = 0; i < everyLineList.Count; i++) {
			EveryLineInfo every = everyLineList [i];
			GameObject path = (Resources.Load ("PrefabData/previewItem") as GameObject);
			GameObject clone = GameObject.Instantiate (path, tra_par);
			// Each row object is named after its line's index.
			clone.name = every.index.ToString ();
			Transform seq = clone.transform.Find ("par");
			//小节号
			CommonInterface.GetInstance ().CreateNumberGameObject (every.currentNumber.ToString (), new Vector3 (every.barPosX - 50f, every.posY + 50, 0f), Vector3.one / 1.5f, seq);
			//结尾的竖线
			if (i == (everyLineList.Count - 1)) {
				// Only the last line gets the closing bar line.
				CommonInterface.GetInstance ().CreateEndLineGameObject (every, seq);
			}
			for (int j = 0; j < every.infoList.Count; j++) {
				BarMidiClass bar = every.infoList [j];
				//小节的竖线
				CommonInterface.GetInstance ().CreateDrumBarLineGameObject (bar, every, seq);
				//创建反复记号
				if (bar.barValue != -1) {
					float endPosX;
					// Repeat signs sit 2 × currentValue left of the bar, plus 12 for the first bar
					// and 11 for the others. Example: realPos.x 300 and currentValue 10 give 292
					// for the first bar and 291 for later ones.
					if (j == 0) {
						endPosX = bar.realPos.x - (2f * every.currentValue) + 12;
					} else {
						endPosX = bar.realPos.x - (2f * every.currentValue) + 11;
					}
					CommonInterface.GetInstance ().CreatePatGameObject (bar.oneBatValue, bar.twoBatValue, new Vector3 (endPosX, every.posY, 0), seq);
				}
				for (int k = 0; k < bar.barInfoList.Count; k++) {
					BatMIDIClass bat = bar.barInfoList [k];
					//第一排的音符
					CreateDrumNoteGameObject (bat.oneInfoList, seq, every.posY);
					//第二排的音符
					CreateDrumNoteGameObject (bat.twoInfoList, seq, every.posY);
					//第一排的停止符号
					CommonInterface.GetInstance ().CreateRestGameObject (bat.oneRestInfoList, seq);
					//第二排的停止符号
					CommonInterface.GetInstance ().CreateRestGameObject (bat.twoRestInfoList, seq);
					//第一排的连音
					CommonInterface.GetInstance ().CreateLineGameObject (bat.oneLineList, seq);
					//第二排的连音
					CommonInterface.GetInstance ().CreateLineGameObject (bat.twoLineInfo, seq);
					//线
					CommonInterface.GetInstance ().CreateLedatoLineGameObject (bat, every, seq);
				}
			}
		}
	}

	/// <summary>
	/// Draws each note at half scale in black and adds its sticking, accent, grace-note, rim and
	/// sign marks, placed relative to the note or to the line's y. It then lays a colored head over
	/// the note to show hit or miss.
	/// </summary>
	public void CreateDrumNoteGameObject(List<MidiNoteInfo> midiNoteInfoList,Transform par, float lineY){
		for (int i = 0; i < midiNoteInfoList.Count; i++) {
			Vector3 localScale = Vector3.one/2;
			GameObject clone = CommonInterface.GetInstance ().CloneGameObject (midiNoteInfoList [i].prefabPath, midiNoteInfoList [i].realPos, localScale, par);
			clone.GetComponent<Image> ().color = Color.black;
			// Heads not 18 high take the height stored on the note and keep their own width.
			if (clone.GetComponent<RectTransform> ().sizeDelta.y != 18) {
				Vector2 vec = new Vector2 (clone.GetComponent<RectTransform> ().sizeDelta.x, midiNoteInfoList [i].sizeDelta.y);
				clone.GetComponent<RectTransform> ().sizeDelta = vec;
			}
			//横向石头标记
			if (midiNoteInfoList [i].handStick != 1) {
				string handStickContent = string.Empty;
				switch (midiNoteInfoList [i].handStick) {
				case 2:
					handStickContent = "L";
					break;
				case 3:
					handStickContent = "L";
					midiNoteInfoList [i].handSweight = 2;
					break;
				case 4:
					handStickContent = "R";
					break;
				case 5:
					handStickContent = "R";
					midiNoteInfoList [i].handSweight = 2;
					break;
				default:
					break;
				}
				string markPrefabPath = ResoursePath.Prefab_Drum + "other/mark";
				// The sticking mark sits 28 right of the note and 90 above the line. The accent
				// mark uses 70.
				Vector3 markPos = new Vector3 (midiNoteInfoList [i].realPos.x + 28, lineY + 90, 0);
				GameObject markClone = CommonInterface.GetInstance ().CloneGameObject (markPrefabPath, markPos, Vector3.one, par);
				markClone.GetComponent<Text> ().text = handStickContent;
			}
			//横向重音标记
			if (midiNoteInfoList [i].handSweight != 1) {
				string handSweightContent = string.Empty;
				switch (midiNoteInfoList [i].handSweight) {
				case 2:
					handSweightContent = ">";
					break;
				default:
					break;
				}
				string markPrefabPath = ResoursePath.Prefab_Drum + "other/mark";
				Vector3 markPos = new Vector3 (midiNoteInfoList [i].realPos.x + 28, lineY + 70, 0);
				GameObject markClone = CommonInterface.GetInstance ().CloneGameObject (markPrefabPath, markPos, Vector3.one, par);
				markClone.GetComponent<Text> ().text = handSweightContent;
			}
			//倚音装饰
			if (midiNoteInfoList [i].appoggiatura != 1) {
				Vector3 appttPos = Vector3.zero;
				string appttPrefabPath = string.Empty;
				switch (midiNoteInfoList [i].appoggiatura) {
				case 2:
					appttPos = new Vector3 (midiNoteInfoList [i].realPos.x-6, midiNoteInfoList [i].realPos.y + 8, 0);
					appttPrefabPath = ResoursePath.Prefab_Drum + "other/appt1";
					break;
				case 3:
					appttPos = new Vector3 (midiNoteInfoList [i].realPos.x-4, midiNoteInfoList [i].realPos.y + 8, 0);
					appttPrefabPath = ResoursePath.Prefab_Drum + "other/appt2";
					break;
				case 4:
					appttPos = new Vector3 (midiNoteInfoList [i].realPos.x-8, midiNoteInfoList [i].realPos.y + 8, 0);
					appttPrefabPath = ResoursePath.Prefab_Drum + "other/appt3";
					break;
				case 5:
					appttPos = new Vector3 (midiNoteInfoList [i].realPos.x-18, midiNoteInfoList [i].realPos.y + 8, 0);
					appttPrefabPath = ResoursePath.Prefab_Drum + "other/appt4";
					break;
				default:
					break;
				}
				GameObject appttClone = CommonInterface.GetInstance ().CloneGameObject (appttPrefabPath, appttPos, Vector3.one/4, par);
			}
			//鼓边符干标记
			if (midiNoteInfoList [i].soundStick != 1 && midiNoteInfoList[i].specialSign==1) {
				string soundStickPrefabPath = ResoursePath.Prefab_Drum + "other/soundStick";
				Vector3 soundStickPos = new Vector3 (midiNoteInfoList [i].realPos.x+5, midiNoteInfoList [i].realPos.y- 20, 0);
				GameObject soundStickClone = CommonInterface.GetInstance ().CloneGameObject (soundStickPrefabPath, soundStickPos, Vector3.one, par);
			}
			//符号特征标记
			if (midiNoteInfoList [i].specialSign != 1) {
				string specialContent = string.Empty;
				switch (midiNoteInfoList [i].specialSign) {
				case 2:
					specialContent = "(渐强";
					break;
				case 3:
					specialContent = "-";
					break;
				case 4:
					specialContent = "(渐弱";
					break;
				case 5:
					specialContent = ")";
					break;
				case 6:
					specialContent = "p";
					break;
				case 7:
					specialContent = "mp";
					break;
				case 8:
					specialContent = "mf";
					break;
				case 9:
					specialContent = "f";
					break;
				default:
					break;
				}
				string specialPrefabPath = ResoursePath.Prefab_Drum + "other/special";
				Vector3 specialPos = new Vector3 (midiNoteInfoList [i].realPos.x + 20f, lineY-75 , 0);
				GameObject specialClone =CommonInterface.GetInstance().CloneGameObject (specialPrefabPath, specialPos, Vector3.one, par);
				specialClone.GetComponent<Text> ().text = specialContent;
			}


			string path = string.Empty;
			// The overlay head comes from HandlePrefabPath. It is parented to the note with unit
			// scale and zero offset, so it sits exactly on the black head.
			HandlePrefabPath(midiNoteInfoList [i],out path);
			UnityEngine.Object obj = Resources.Load (path, typeof(GameObject));
			GameObject objClone = (GameObject)GameObject.Instantiate (obj);
			objClone.transform.SetParent (clone.transform);
			objClone.transform.localScale = Vector3.one;
			objClone.transform.localPosition = Vector3.zero;
			if (objClone.transform.childCount > 0) {
				objClone.HideChild ();
			}
			if (BoolCorrection (midiNoteInfoList [i])) {
				objClone.GetComponent<Image> ().color = HittedColor;
			} else {
				objClone.GetComponent<Image> ().color = MissColor;
			}

		}
	}

	/// <summary>
	/// A note counts as hit when any entry is within 5 of its start time and maps to the same drum
	/// signal, with open and closed hi-hat both treated as HIHAT. Example: a closed hi-hat at 1000
	/// matches an open hi-hat entry at 1003, but not one at 1005. An empty list marks every note
	/// missed.
	/// </summary>
	bool BoolCorrection(MidiNoteInfo param){
		bool isCorrect = false;
		if (correctionInfoList.Count > 0) {
			for (int i = 0; i < correctionInfoList.Count; i++) {
				if (Math.Abs (param.startTime - correctionInfoList [i].time) < 5) {
					DrumNoteSignal info = ValrerelDrumNoteSignal.MIDIFileNoteSignal (param.noteId);
					DrumNoteSignal info1 = ValrerelDrumNoteSignal.MIDIFileNoteSignal (correctionInfoList [i].noteId);
					if (info == DrumNoteSignal.CLOSEHIHAT || info == DrumNoteSignal.OPENHIHAT) {
						info = DrumNoteSignal.HIHAT;
					}
					if (info1 == DrumNoteSignal.CLOSEHIHAT || info1 == DrumNoteSignal.OPENHIHAT) {
						info1 = DrumNoteSignal.HIHAT;
					}
					if (info == info1) {
						isCorrect = true;
						break;
					}
				}
			}
		}
		return isCorrect;
	}

	/// <summary>
	/// 处理预置球的路径
	/// </summary>
	/// <param name="objMidi">Object midi.</param>
	/// <param name="prefabPath">Prefab path.</param>
	void HandlePrefabPath(MidiNoteInfo objMidi,out string prefabPath){
		// The default is the note's prefab folder, i.e. the path without its last segment, so
		// "a/b/c" becomes "a/b".
		prefabPath = objMidi.prefabPath.Substring (0,objMidi.prefabPath.LastIndexOf("/"));
		if (condition.ContainsKey (objMidi.MidiNoteSignal)) {
			// With bool_part set, a kick uses kick/1 for whole notes, downhalf for half notes and
			// downNoteHead otherwise.
			if (Singleton<HandleDrumSpectrum>.Instance.bool_part && objMidi.MidiNoteSignal == DrumNoteSignal.KICK) {
				if (objMidi.midiNoteType == DrumNoteType.WholeNote) {
					prefabPath = ResoursePath.Prefab_Drum + "kick/1";
				} else if (objMidi.midiNoteType == DrumNoteType.HalfNote) {
					prefabPath = ResoursePath.Prefab_Drum + "other/downhalf";
				} else {
					prefabPath = ResoursePath.Prefab_Drum + "other/downNoteHead";
				}
			} else {
				if (objMidi.midiNoteType == DrumNoteType.WholeNote) {
					// For the other listed signals, sideStick 1 picks the plain head for the
					// note's length. Any other sideStick value uses side/1.
					if (objMidi.sideStick == 1) {
						prefabPath = ResoursePath.Prefab_Drum + "tom123/1";
					} else {
						prefabPath = ResoursePath.Prefab_Drum + "side/1";
					}
				} else if (objMidi.midiNoteType == DrumNoteType.HalfNote) {
					if (objMidi.sideStick == 1) {
						prefabPath = ResoursePath.Prefab_Drum + "other/half";
					} else {
						prefabPath = ResoursePath.Prefab_Drum + "side/1";
					}
				} else {
					if (objMidi.sideStick == 1) {
						prefabPath = ResoursePath.Prefab_Drum + "other/noteHead";
					} else {
						prefabPath = ResoursePath.Prefab_Drum + "side/1";
					}
				}
			}
		} else {
			// Signals outside condition use the prefab named 1 in their own folder, unless
			// sideStick is not 1.
			if (objMidi.sideStick == 1) {
				prefabPath = prefabPath + "/1";
			} else {
				prefabPath = ResoursePath.Prefab_Drum + "side/1";
			}
		}
	}

	/// <summary>
	/// Only a reply with code 200 and message success is handled. Anything else leaves the page as
	/// it is.
	/// </summary>
	void ServerInfo(JsonData data){
		string code = data ["code"].ToString();
		string message = data ["message"].ToString();
		if (code == "200" && message == "success") {
			JsonData jsonData = data ["serviceInfo"];
			List<CorrectionInfo> info = JsonMapper.ToObject<List<CorrectionInfo>> (jsonData.ToJson());
			// The result is cached under the current mode and id. An existing entry is kept, not
			// replaced.
			if (int_currentType == 1) {
				if (!normalCorrect.ContainsKey (int_currentId)) {
					normalCorrect.Add (int_currentId, info);
				}
			} else if (int_currentType == 2) {
				if (!homeworkCorrect.ContainsKey (int_currentId)) {
					homeworkCorrect.Add (int_currentId, info);
				}
			}
			correctionInfoList = info;
			// The grid is cleared again before rebuilding, though InitData already cleared it
			// before the request.
			GameObjectExtension.DestroyChild (tra_par.gameObject);
			CreateCorrectPage ();
		}
	}
}
