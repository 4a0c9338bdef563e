/*
 * Sets up and runs the in-game scene for the taste, promotion and drum modes. Awake resets shared
 * class-mode state, opens the platform MIDI input, takes the line, cursor and preview lists from
 * CommonInterface, and schedules GameInitData after a short real-time delay. GameInitData either
 * spawns 3D note objects under start positions or draws the score into the tra_one and tra_two
 * containers, then sets bool_readyMidi. Update waits for both bool_readyMidi and bool_audio, then
 * closes loading and starts the song once. While the MIDI state is Play, FixedUpdate moves the
 * cursor against MidiPlayer time, turns score pages, rebuilds an A-B section and keeps the
 * metronome in step with runSpeed.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityMidi;

/// <summary>
/// 游戏场景功能类,集成了游戏内的所有的功能,还附带着创建场景
/// </summary>
public class GameSceneFuction : MonoBehaviour, IMsgReceiver, IMsgSender
{
	/// <summary>
	/// Set in GameInitData to the child named "9" of the taste or promotion start-position parent.
	/// It stays unassigned in drum mode.
	/// </summary>
	public static Transform tra_bar;
	public Transform canvas_root;		// 提示窗口详情节点

	public Transform ClassDrumPar;
	public Transform tasteWindowCavas;
	public Transform drumGameWindowCanvas;
	/// <summary>
	/// Static reference to this component, assigned in Awake.
	/// </summary>
	public static GameSceneFuction gameSceneFuction;

	//上层节点
	public static Transform tra_Root = null;

	//------------------------------------------------
	//中间数据
	List<EveryLineInfo> everyLineList = new List<EveryLineInfo>(); //预览数据和最终数据的索引
	/// <summary>
	/// Read only by CreatePreviewNote. Assigned in Awake from CommonInterface.previewList.
	/// </summary>
	List<EveryLineInfo> previeweMidiInfo;							//预览数据
	/// <summary>
	/// Replaced in Awake from CommonInterface and again in HandleDrumAB from HandleDrumSpectrum.
	/// </summary>
	List<CursorInfo> cursorList = new List<CursorInfo>();	//游标数据

	//游戏中的变量
	int currentLine = 1;									//当前播放到第几行
	/// <summary>
	/// Last runSpeed seen by FixedUpdate. Awake stores the incoming runSpeed here and then resets
	/// runSpeed to 1. If the incoming value was not 1, the first Play tick sees a change and
	/// restarts voice and metronome.
	/// </summary>
	float tempRunSpeed = 1;
	/// <summary>
	/// Looked up only in drum mode, so it stays null in the other modes.
	/// </summary>
	Text text_speed;

	/// <summary>
	/// The two score containers: upper and lower in drum mode, left and right in promotion mode.
	/// CreateNotePicture clears a container and refills it, and the page-turn methods alternate
	/// between them.
	/// </summary>
	Transform tra_one;
	Transform tra_two;
	/// <summary>
	/// Cursor marker. CurrentLineChange positions it, and its child "Image" bobs up and down.
	/// </summary>
	Transform object_cursor;

	/// <summary>
	/// Index of the next cursorList entry to reach. CurrentLineChange advances it by one, and
	/// HandleDrumAB resets it to 0.
	/// </summary>
	int currentCursor;
	/// <summary>
	/// Bar count at the last metronome reset. FixedUpdate compares it with a freshly computed
	/// count.
	/// </summary>
	int markMetronome;

	/// <summary>
	/// 游戏章节开始初始化器,注:此处只是上层,还需要其他管理类初始化关联的数据
	/// </summary>	
	void Awake()
	{
		// In class mode, empties the per-student lists and per-token dictionary lists before this
		// scene refills them in CreateFruitGameObjectObj and CreateDrumNoteGameObject.
		if (Singleton<GameManager>.Instance.bool_class)
		{
			for (int i = 0; i < Singleton<GameManager>.Instance.drumInfoListAll.Count; i++)
			{
				Singleton<GameManager>.Instance.drumInfoListAll[i].Clear();
			}
			foreach (var item in Singleton<GameManager>.Instance.drumShowInfoDic.Keys)
			{
				Singleton<GameManager>.Instance.drumShowInfoDic[item].Clear();
			}
			UIManager.GetInstance().CloseUIWindows(WindowName.ClassSelectWindow.ToString());
			// Hands the class note parent to CommonInterface so its code can use the same
			// container.
			CommonInterface.GetInstance().ClassDrumPar = ClassDrumPar;
			
		}
		// Cleared here and set true only once GameInitData has built the notes. Update consumes
		// it.
		Singleton<GameManager>.Instance.bool_readyMidi = false;
		// Saved before runSpeed is forced to 1 below, which is why FixedUpdate can detect the
		// difference.
		tempRunSpeed = Singleton<GameManager>.Instance.runSpeed;
		gameSceneFuction = gameObject.GetComponent<GameSceneFuction>();
		// Windows player and editor open the device and add keyboard input. Android queries the
		// device count first and then opens the MIDI device. OnDisable holds the matching
		// shutdown.
		if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
		{
			GetWindowsDevice.OpenDevice();
			gameObject.AddComponent<KeyBoardClick>();
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			AndroidInterface.GetInstance().GetDeviceCount();
			AndroidInterface.GetInstance().OpenMidiDevice();
		}
		string str = "Image/BG/" + Singleton<GameManager>.Instance.voiceSetInfo.bgSet;
		canvas_root.transform.Find("bg").GetComponent<Image>().sprite = Resources.Load<Sprite>(str);


		// These are assignments of references, so until HandleDrumAB reassigns them, this class
		// and CommonInterface work on the same list objects.
		everyLineList = CommonInterface.GetInstance().everyLineList;
		cursorList = CommonInterface.GetInstance().cursorList;
		previeweMidiInfo = CommonInterface.GetInstance().previewList;

		//使用休眠函数来让页面加载完成后才初始化数据(加载进度条退出的时候会刷帧,以防没有刷完)
		CommonInterface.GetInstance().DelayDoRealTime(() =>
		{
			// Runs after 0.1 s of real time so the loading screen has finished its frame refresh
			// before the scene data is built.
			GameInitData();
		}, 0.1f);

		Singleton<GameManager>.Instance.runSpeed = 1;
		
		AudioManager.GetInstance().MetronomeMute();		//零出声音,等到没歌曲也没midi才播放节拍器


		// When the song's ogg is not on the AliYun storage, bool_audio is set here, so Update's
		// start gate depends only on bool_readyMidi.
		if(!Singleton<AliYunManager>.Instance.BoolExistOGG(Singleton<GameManager>.Instance.currentSongInfo.songId+".ogg"))
		{
			//阿里云上面没找到音频时,和和midi音频的播放一样
			Singleton<GameManager>.Instance.bool_audio = true;

		}
		// Starts each game with no correction records and correction turned off.
		Singleton<GameManager>.Instance.correctionInfoList.Clear();
		Singleton<HandleDrumSpectrum>.Instance.bool_correction = false;
	}

	/// <summary>
	/// Stops Android MIDI sending or closes the Windows player device. It then restores timeScale
	/// to 1, stops voice and MIDI, and marks the state Stop so FixedUpdate stops driving play.
	/// </summary>
	private void OnDisable()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidInterface.GetInstance().StopSendMidi(false);
		}else if (Application.platform == RuntimePlatform.WindowsPlayer)
		{
			GetWindowsDevice.CloseMidiDevice();
		}
		Time.timeScale = 1;
		AudioManager.GetInstance().StopGameVoice();
		MidiPlayer.GetInstance().StopPlayMidi();
		Singleton<GameManager>.Instance.currentMidiState = MidiState.Stop;
	}

	//初始化游戏数据
	void GameInitData()
	{

		// Refilled with nine transforms only in taste and promotion modes. In drum mode it stays
		// empty.
		Singleton<GameManager>.Instance.gameStartPos.Clear();

		//分模式创建音符
		if (Singleton<GameLogicManager>.Instance.currentMode == LGameMode.PromotionMode)
		{
			// Promotion mode takes its score containers and cursor from the PromotionGameWindow
			// children.
			tasteWindowCavas = UIManager.GetInstance().GetWindowByName(WindowName.PromotionGameWindow.ToString()).gameObject.transform;
			tra_one = tasteWindowCavas.Find("ProShow/noteLeft");
			tra_two = tasteWindowCavas.Find("ProShow/noteRight");
			object_cursor = tasteWindowCavas.Find("ProShow/Mark");
		}
		else if (Singleton<GameLogicManager>.Instance.currentMode == LGameMode.DrumMode)
		{
			// Drum mode also grabs the speed label, which is filled from the first bar below.
			drumGameWindowCanvas = UIManager.GetInstance().GetWindowByName(WindowName.DrumGameWindow.ToString()).gameObject.transform;
			text_speed = drumGameWindowCanvas.Find("pro/Book/Speed/Number").GetComponent<Text>();
			tra_one = drumGameWindowCanvas.Find("pro/noteUp");
			tra_two = drumGameWindowCanvas.Find("pro/noteDown");
			object_cursor = drumGameWindowCanvas.Find("pro/markPos/mark");
		}
		

		switch (Singleton<GameLogicManager>.Instance.currentMode)
		{
			case LGameMode.TasteMode:
				tra_Root = transform;
				// Spins this transform continuously: -720° on X per 1.2 s, looping forever,
				// linear, on late update.
				transform.DORotate(new Vector3(-720f, 0, 0), 1.2f, RotateMode.Fast).SetLoops(-1).SetEase(Ease.Linear).SetUpdate(UpdateType.Late);
				Transform lineParent = GameObject.Find("TasteStartPos").transform;
				// Children named "0" to "8" become gameStartPos[0..8]. CreateFruitGameObjectObj
				// indexes this list with the MIDIFileNoteSignal result, so that result must stay
				// within 0 to 8.
				for (int i = 0; i < 9; i++)
				{
					Singleton<GameManager>.Instance.gameStartPos.Add(lineParent.Find(i.ToString()));
				}
				tra_bar = lineParent.Find("9").transform;
				break;
			case LGameMode.PromotionMode:
				tra_Root = transform;
				transform.DORotate(new Vector3(-720f, 0, 0), 1.2f, RotateMode.Fast).SetLoops(-1).SetEase(Ease.Linear).SetUpdate(UpdateType.Late);
				Transform lineParent2 = GameObject.Find("PromotionStartPos").transform;
				for (int i = 0; i < 9; i++)
				{
					Singleton<GameManager>.Instance.gameStartPos.Add(lineParent2.Find(i.ToString()));
				}
				tra_bar = lineParent2.Find("9").transform;
				if (everyLineList.Count < 2)
				{
					CreateNotePicture(1, 1, tra_one);
				}
				else
				{
					CreateNotePicture(1, 1, tra_one);
					CreateNotePicture(2, 2, tra_two);
				}

				break;
			case LGameMode.DrumMode:
				// Requires at least one line with at least one bar. The float speed is truncated
				// to int for display.
				text_speed.text = ((int)everyLineList[0].infoList[0].speed).ToString();
				if (everyLineList.Count < 2)
				{
					CreateNotePicture(1, 1, tra_one);
				}
				else if (everyLineList.Count < 3)
				{
					CreateNotePicture(1, 2, tra_one);
				}
				else
				{
					CreateNotePicture(1, 2, tra_one);
					CreateNotePicture(3, 3, tra_two);
				}
				// Drum mode builds no 3D notes, so it is ready as soon as the score is drawn.
				Singleton<GameManager>.Instance.bool_readyMidi = true;	//准备midi播放
				break;
			default:
				break;
		}

		// For non-drum modes, an empty gameStartPos means neither start-position branch ran. The
		// method then returns without readying MIDI or showing the speed window.
		if (Singleton<GameLogicManager>.Instance.currentMode != LGameMode.DrumMode)
		{
			//假如记录中的位置点没有了则说明没有这个请
			if (Singleton<GameManager>.Instance.gameStartPos.Count != 0)
			{
				//创建球体
				for (int i = 0; i < Singleton<GameManager>.Instance.midiFileDataList.Count; i++)
				{
					// The list index becomes the object's name. Skipped notes leave gaps in these
					// names.
					CreateFruitGameObjectObj(Singleton<GameManager>.Instance.midiFileDataList[i], Singleton<GameManager>.Instance.allTasteGameObject, i);
				}
				//创建小节线
				if (Singleton<GameManager>.Instance.bool_barline)
				{
					for (int i = 0; i < Singleton<HandleDrumSpectrum>.Instance.barSimpleList.Count; i++)
					{
						// Bar lines are built only when bool_barline is on.
						CommonInterface.GetInstance().CreatTasteBarLineGameObject(Singleton<HandleDrumSpectrum>.Instance.barSimpleList[i],Singleton<GameManager>.Instance.barLineGameObject);
						
					}
				}
				Singleton<GameManager>.Instance.bool_readyMidi = true;	//准备midi播放
			}
			else
			{
				return;
			}
		}
		// The speed window is skipped in level, PK and homework play.
		if (!Singleton<GameManager>.Instance.bool_levelMode && !Singleton<GameManager>.Instance.IsPKMode && !Singleton<GameManager>.Instance.bool_homework)
		{
			UIManager.GetInstance().ShowUIWindow(WindowName.SpeedWindow.ToString());							//调速界面的出现
		}
	}

	/// <summary>
	/// 创建鼓点球球
	/// </summary>
	/// <param name="param">每一条的数据</param>
	/// <param name="param1">球球集合</param>
	/// <param name="int_name">这条数据的标志</param>
	public void CreateFruitGameObjectObj(MidiFileData param, List<FruitGameObject> param1, int int_name)
	{
		//释放资源
		int int_constant = (int)ValrerelDrumNoteSignal.MIDIFileNoteSignal(param.noteId);
		// A result of -1 means there is no model for this note id, so nothing is created or added
		// to param1.
		if (int_constant == -1) return;
		// The model prefab under "moddle/" is chosen by the mapped number.
		string path = "moddle/" + int_constant;
		GameObject obj = Instantiate(Resources.Load(path) as GameObject);
		// Created hidden. The parent and FruitGameObject are set up next.
		obj.Hide();
		obj.name = int_name.ToString();

		//克隆出球球
		int i = param.noteId;
		// For mapped values 9 and 10, the parent slot is taken from the mapping of note id 44. The
		// model still comes from int_constant.
		if (int_constant == 9 || int_constant == 10)
		{
			i = 44;
		}

		// The mapped value indexes gameStartPos, so it must be within the nine start positions.
		obj.transform.SetParent(Singleton<GameManager>.Instance.gameStartPos[(int)ValrerelDrumNoteSignal.MIDIFileNoteSignal(i)]);

		var noteObj = obj.AddComponent<FruitGameObject>();
		noteObj.Init(obj.transform, param, Singleton<GameLogicManager>.Instance.currentMode);
		//把球球的对象放入集合
		param1.Add(noteObj);

		// In taste and promotion modes the whole object hierarchy is moved to layer 8.
		if (Singleton<GameLogicManager>.Instance.currentMode == LGameMode.TasteMode || Singleton<GameLogicManager>.Instance.currentMode == LGameMode.PromotionMode)
		{
			CommonInterface.GetInstance().ChangeLayer(obj.transform, 8);
		}
		if (Singleton<GameManager>.Instance.bool_class)
		{
			// m counts only the other students, so drumInfoListAll[m] assumes the list order is
			// classRankList with the selected token skipped. For example, with ranks [A,
			// B(selected), C], A goes to list 0 and C to list 1.
			int m = 0;
			for (int k = 0; k < Singleton<GameManager>.Instance.classRankList.Count; k++)
			{
				if (Singleton<GameManager>.Instance.selectToken != Singleton<GameManager>.Instance.classRankList[k].token)
				{
					GameObject obj2 = new GameObject(int_name.ToString());
					obj2.Hide();
					obj2.transform.parent = ClassDrumPar;
					var midiObj = obj2.AddComponent<ClassMidiGameObject>();
					midiObj.Init(obj2.transform, param, Singleton<GameManager>.Instance.classRankList[k].token);
					Singleton<GameManager>.Instance.drumInfoListAll[m].Add(midiObj);
					m++;
				}
			}
		}
	}

	/// <summary>
	/// Builds one row per preview line: type 1 uses previewItem, any other value uses shotItem.
	/// Notes are drawn with boolRecord false, so nothing is registered in allDrumGameObject. The
	/// number label is offset by -50 on X here, against -10 in CreateNotePicture.
	/// </summary>
	public void CreatePreviewNote(Transform objPar, int type = 1)
	{
		//创建节点
		for (int i = 0; i < previeweMidiInfo.Count; i++)
		{
			EveryLineInfo everyLine = previeweMidiInfo[i];
			//按类型选择每行的模板
			GameObject itemPrefab;
			if (type == 1)
			{
				itemPrefab = Resources.Load("PrefabData/previewItem") as GameObject;
			}
			else
			{
				itemPrefab = Resources.Load("PrefabData/shotItem") as GameObject;
			}
			GameObject item = Instantiate(itemPrefab, objPar);
			// Each row is named by its line index.
			item.name = everyLine.index.ToString();
			Transform linePar = item.transform.Find("par");
			CommonInterface.GetInstance().CreateNumberGameObject(everyLine.currentNumber.ToString(), new Vector3(everyLine.barPosX - 50f, everyLine.posY + 50, 0f), Vector3.one / 1.5f, linePar);
			//最后一行创建结束线
			if (i == previeweMidiInfo.Count - 1)
			{
				CommonInterface.GetInstance().CreateEndLineGameObject(everyLine, linePar);
			}
			//在加上音符大小线
			for (int j = 0; j < everyLine.infoList.Count; j++)
			{
				BarMidiClass barInfo = everyLine.infoList[j];
				CommonInterface.GetInstance().CreateDrumBarLineGameObject(barInfo, everyLine, linePar);//创建小节线

				//创建小节线上的拍子数 
				if (barInfo.barValue != -1)
				{
					float posx;
					if (j == 0)
					{
						posx = barInfo.realPos.x - 2 * everyLine.currentValue + 12;
					}
					else
					{
						posx = barInfo.realPos.x - 2 * everyLine.currentValue + 11;
					}
					CommonInterface.GetInstance().CreatePatGameObject(barInfo.oneBatValue, barInfo.twoBatValue, new Vector3(posx, everyLine.posY, 0.0f), linePar);
				}

				for (int k = 0; k < barInfo.barInfoList.Count; k++)
				{
					BatMIDIClass barNote = barInfo.barInfoList[k];
					// Passing false draws the marks without attaching NoteGameObject records.
					CreateDrumNoteGameObject(barNote.oneInfoList, linePar, everyLine.posY, false);
					CreateDrumNoteGameObject(barNote.twoInfoList, linePar, everyLine.posY, false);
					//添加八分音符和十六分音符
					CommonInterface.GetInstance().CreateRestGameObject(barNote.oneRestInfoList, linePar);
					CommonInterface.GetInstance().CreateRestGameObject(barNote.twoRestInfoList, linePar);
					//添加横线
					CommonInterface.GetInstance().CreateLineGameObject(barNote.oneLineList, linePar);
					CommonInterface.GetInstance().CreateLineGameObject(barNote.twoLineInfo, linePar);
					//创建连接线
					CommonInterface.GetInstance().CreateLedatoLineGameObject(barNote, everyLine, linePar);
				}
			}
		}
	}

	/// <summary>
	/// 创建乐谱图
	/// </summary>
	public void CreateNotePicture(int startIndex, int endIndex, Transform par)
	{
		//页码是大于整体的页面数时直接返回,或者是第二个节点不创建图片
		if (startIndex > everyLineList.Count)
		{
			// Past the end, only tra_two is cleared. tra_one keeps its content so the last lines
			// stay visible.
			if (par == tra_two) GameObjectExtension.DestroyChild(par.gameObject);
			return;
		}
		//如果大于范围值则取这个最大范围值
		if (endIndex > everyLineList.Count)
		{
			endIndex = everyLineList.Count;
		}
		// Clears the container first, so each call replaces what the container showed.
		GameObjectExtension.DestroyChild(par.gameObject);
		for (int i = startIndex - 1; i < endIndex; i++)
		{
			EveryLineInfo everyInfo = everyLineList[i];
			// Draws the line number at barPosX-10 and posY+50, at 2/3 scale.
			CommonInterface.GetInstance().CreateNumberGameObject(everyInfo.currentNumber.ToString(), new Vector3(everyInfo.barPosX - 10f, everyInfo.posY + 50, 0f), Vector3.one / 1.5f, par);
			//假如是每行的最后一个的话创建结束线
			if (i == everyLineList.Count - 1)
			{
				CommonInterface.GetInstance().CreateEndLineGameObject(everyInfo, par);
			}
				
			//添加节点所有信息
			for (int k = 0; k < everyInfo.infoList.Count; k++)
			{
				BarMidiClass barInfo = everyInfo.infoList[k];
				CommonInterface.GetInstance().CreateDrumBarLineGameObject(barInfo, everyInfo, par);//创建小节线

				//创建小节线上的拍子数 
				if (barInfo.barValue != -1)
				{
					float posx;
					if (k == 0)
					{
						posx = barInfo.realPos.x - 2 * everyInfo.currentValue + 12;
					}
					else
					{
						posx = barInfo.realPos.x - 2 * everyInfo.currentValue + 11;
					}
					CommonInterface.GetInstance().CreatePatGameObject(barInfo.oneBatValue, barInfo.twoBatValue, new Vector3(posx, everyInfo.posY, 0.0f), par);
				}

				for (int j = 0; j < barInfo.barInfoList.Count; j++)
				{
					BatMIDIClass barNote = barInfo.barInfoList[j];
					// Default boolRecord is true, so every redraw registers its notes in
					// allDrumGameObject. Within this class that list is cleared only by
					// CreatDrumABGameObject.
					CreateDrumNoteGameObject(barNote.oneInfoList, par, everyInfo.posY);
					CreateDrumNoteGameObject(barNote.twoInfoList, par, everyInfo.posY);
					//添加八分音符和十六分音符
					CommonInterface.GetInstance().CreateRestGameObject(barNote.oneRestInfoList,par);
					CommonInterface.GetInstance().CreateRestGameObject(barNote.twoRestInfoList,par);
					//添加横线
					CommonInterface.GetInstance().CreateLineGameObject(barNote.oneLineList, par);
					CommonInterface.GetInstance().CreateLineGameObject(barNote.twoLineInfo, par);
					//创建连接线
					CommonInterface.GetInstance().CreateLedatoLineGameObject(barNote, everyInfo, par);
				}
			}
		}
	}

	/// <summary>
	/// 创建乐谱图节点下的数据
	/// </summary>
	/// <param name="midiNoteInfoList">音符数据</param>
	/// <param name="par">父物体</param>
	/// <param name="lineY">一行节点的Y坐标</param>
	public void CreateDrumNoteGameObject(List<MidiNoteInfo> midiNoteInfoList, Transform par, float lineY, bool boolRecord = true)
	{
		// For each note: clone its image, add the optional hand, accent, grace, sound-stick and
		// special marks, then record it if asked.
		for (int i = 0; i < midiNoteInfoList.Count; i++)
		{
			//1、生成图片
			Vector3 scale = Vector3.one / 2f;
			//打击符号
			GameObject midiGo = CommonInterface.GetInstance().CloneGameObject(midiNoteInfoList[i].prefabPath, midiNoteInfoList[i].realPos, scale, par);

			// Every note image is tinted black.
			midiGo.GetComponent<Image>().color = Color.black;
			//更改大小
			if (midiGo.GetComponent<RectTransform>().sizeDelta.y != 18)
			{
				Vector2 noteSize = new Vector2(midiGo.GetComponent<RectTransform>().sizeDelta.x, midiNoteInfoList[i].sizeDelta.y);
				midiGo.GetComponent<RectTransform>().sizeDelta = noteSize;
			}

			//加花
			if (midiNoteInfoList[i].handStick != 1)
			{
				string str = string.Empty;
				switch (midiNoteInfoList[i].handStick)
				{
					case 2:
						str = "L";
						break;
					case 3:
						str = "L";
						midiNoteInfoList[i].handSweight = 2;
						break;
					case 4:
						str = "R";
						break;
					case 5:
						str = "R";
						midiNoteInfoList[i].handSweight = 2;
						break;
					default: break;
				}
				string path = ResoursePath.Prefab_Drum + "other/mark";
				//在指定的单元格位置创建
				Vector3 pos = new Vector3(midiNoteInfoList[i].realPos.x + 28f, lineY + 90f, 0);
				GameObject gm = CommonInterface.GetInstance().CloneGameObject(path, pos, Vector3.one, par);
				gm.GetComponent<Text>().text = str;
			}
			//第二花
			if (midiNoteInfoList[i].handSweight != 1)
			{
				string str = string.Empty;
				switch (midiNoteInfoList[i].handSweight)
				{
					case 2:
						str = ">";
						break;
					default:
						break;
				}
				string path = ResoursePath.Prefab_Drum + "other/mark";
				//在指定的单元格位置创建
				Vector3 pos = new Vector3(midiNoteInfoList[i].realPos.x + 28f, lineY + 70f, 0);
				GameObject gm = CommonInterface.GetInstance().CloneGameObject(path, pos, Vector3.one, par);
				gm.GetComponent<Text>().text = str;

			}

			//装饰音,装饰音的符号位置应该计算接下去的音符的位置,然后使用之前的音符的位置
			if (midiNoteInfoList[i].appoggiatura != 1)
			{
				Vector3 pos = Vector3.zero;
				string path = string.Empty;
				switch (midiNoteInfoList[i].appoggiatura)
				{
					case 2:
						pos = new Vector3(midiNoteInfoList[i].realPos.x - 6f, midiNoteInfoList[i].realPos.y + 8f, 0);
						path = ResoursePath.Prefab_Drum + "other/appt1";
						break;
					case 3:
						pos = new Vector3(midiNoteInfoList[i].realPos.x - 4f, midiNoteInfoList[i].realPos.y + 8f, 0);
						path = ResoursePath.Prefab_Drum + "other/appt2";
						break;
					case 4:
						pos = new Vector3(midiNoteInfoList[i].realPos.x - 8f, midiNoteInfoList[i].realPos.y + 8f, 0);
						path = ResoursePath.Prefab_Drum + "other/appt3";
						break;
					case 5:
						pos = new Vector3(midiNoteInfoList[i].realPos.x - 18f, midiNoteInfoList[i].realPos.y + 8f, 0);
						path = ResoursePath.Prefab_Drum + "other/appt4";
						break;
					default: break;
				}
				GameObject obj = CommonInterface.GetInstance().CloneGameObject(path, pos, Vector3.one / 4f, par);
			}


			//加音棒
			if (midiNoteInfoList[i].soundStick != 1 && midiNoteInfoList[i].specialSign == 1)
			{
				string path = ResoursePath.Prefab_Drum + "other/soundStick";
				//在指定的单元格位置创建
				Vector3 pos = new Vector3(midiNoteInfoList[i].realPos.x + 5f, midiNoteInfoList[i].realPos.y - 20f, 0);
				GameObject obj = CommonInterface.GetInstance().CloneGameObject(path, pos, Vector3.one, par);
			}

			// 特殊号
			if (midiNoteInfoList[i].specialSign != 1)
			{
				string str = string.Empty;
				switch (midiNoteInfoList[i].specialSign)
				{
					case 2:
						str = "(渐强";
						break;
					case 3:
						str = "-";
						break;
					case 4:
						str = "(渐弱";
						break;
					case 5:
						str = ")";
						break;
					case 6:
						str = "p";
						break;
					case 7:
						str = "mp";
						break;
					case 8:
						str = "mf";
						break;
					case 9:
						str = "f";
						break;
					default:
						break;
				}
				string path = ResoursePath.Prefab_Drum + "other/special";
				//在指定的单元格位置创建
				Vector3 pos = new Vector3(midiNoteInfoList[i].realPos.x + 20f, lineY - 75f, 0);
				GameObject gm = CommonInterface.GetInstance().CloneGameObject(path, pos, Vector3.one, par);
				gm.GetComponent<Text>().text = str;

			}

			//2、生成记录
			if (boolRecord)
			{
				NoteGameObject noteObj = midiGo.AddComponent<NoteGameObject>();

				//假如是进阶模式的话不记录位置信息
				if (Singleton<GameLogicManager>.Instance.currentMode == LGameMode.PromotionMode)
				{
					noteObj.NotRecord();
				}
				noteObj.Init(midiGo.transform, midiNoteInfoList[i]);
				Singleton<GameManager>.Instance.allDrumGameObject.Add(noteObj);
				// In drum class play, every other student gets a ClassMidiGameObject for this
				// note, stored under that student's token in drumShowInfoDic. Its name is the
				// index within this list only.
				if (Singleton<GameLogicManager>.Instance.currentMode == LGameMode.DrumMode && Singleton<GameManager>.Instance.bool_class)
				{
					for (int k = 0; k < Singleton<GameManager>.Instance.classRankList.Count; k++)
					{
						if (Singleton<GameManager>.Instance.selectToken != Singleton<GameManager>.Instance.classRankList[k].token)
						{
							GameObject obj = new GameObject(i.ToString());
							obj.transform.parent = ClassDrumPar;
							var drumObj = obj.AddComponent<ClassMidiGameObject>();
							drumObj.InitDrum(obj.transform,midiNoteInfoList[i], Singleton<GameManager>.Instance.classRankList[k].token);
							Singleton<GameManager>.Instance.drumShowInfoDic[Singleton<GameManager>.Instance.classRankList[k].token].Add(drumObj);
						}
					}
				}
			}
		}
	}

	//创建游标移动改变界面功能
	void CursorMoveFunction()
	{
		//须知:游标的x坐标是以本行的起终坐标为基础做不同的移动的
		//移动的起终时间:X移动只是在本行之间的时间移动,换行后终点时间 + 0.05秒的偏移再移动到下个行的开始时间
		if (currentCursor <= cursorList.Count - 1)
		{
			// Entry times are in milliseconds, because CurrentLineChange divides their differences
			// by 1000.
			if (MidiPlayer.GetInstance().CurrentTime >= cursorList[currentCursor].time)
			{
				if (Singleton<GameLogicManager>.Instance.currentMode == LGameMode.DrumMode)
				{
					CurrentLineChange(cursorList[currentCursor],2);
					
				}else if (Singleton<GameLogicManager>.Instance.currentMode == LGameMode.PromotionMode)
				{
					CurrentLineChange(cursorList[currentCursor], 2);
				}
			}
		}
	}

	/// <summary>
	/// 提示条行变更方法
	/// </summary>
	void CurrentLineChange(CursorInfo objInfo, int number)
	{
		if (everyLineList.Count > number)
		{
			if (Singleton<GameLogicManager>.Instance.currentMode == LGameMode.DrumMode)
			{
				if (currentCursor > 0)
				{
					// A line change is detected when the previous entry is on a different line.
					// Drum mode then counts the line and turns the page 2 s later.
					if (cursorList[currentCursor - 1].currentLine != cursorList[currentCursor].currentLine)
					{
						currentLine++;
						Invoke("UpdateDrumPage", 2);
					}
				}
			}
			else if (Singleton<GameLogicManager>.Instance.currentMode == LGameMode.PromotionMode)
			{
				//进阶游戏页面更新行变更方法改变
				if (currentCursor > 0)
				{
					if (cursorList[currentCursor - 1].currentLine != cursorList[currentCursor].currentLine)
					{
						//行变更时当前行+1
						if (currentLine % 2 == 1 && currentLine < everyLineList.Count - 1)
						{
							for (int i = 0; i < tra_one.childCount; i++)
							{
								Vector3 changePos = tra_one.GetChild(i).transform.localPosition + new Vector3(0, -200f, 0);
								tra_one.GetChild(i).DOLocalMove(changePos, 1.4f, false).SetEase(Ease.Linear);
							}
						}
						else if (currentLine % 2 == 0 && currentLine < everyLineList.Count)
						{
							for (int i = 0; i < tra_two.childCount; i++)
							{
								Vector3 changePos = tra_two.GetChild(i).transform.localPosition + new Vector3(0, -280f, 0);
								tra_two.GetChild(i).DOLocalMove(changePos, 1.4f, false).SetEase(Ease.Linear);
							}
						}
						currentLine++;
						Invoke("PromotionUpdate", 1.5f);
					}
				}
				
			}
		}
		//取得提示条位置并且更改
		object_cursor.localPosition = cursorList[currentCursor].pos;
		if (currentCursor < cursorList.Count - 1)
		{
			//计算移动的时间
			double time = (cursorList[currentCursor + 1].time - cursorList[currentCursor].time) / 1000d;
			//改变X往哪移动
			float pos_changeX = cursorList[currentCursor + 1].pos.x;
			// When the next entry is on another line, the cursor instead runs to this line's
			// xEndPosiion, 0.05 s sooner (1.45 s in the example). Promotion mode does this only
			// when the next line is odd.
			if (cursorList[currentCursor + 1].currentLine != cursorList[currentCursor].currentLine)
			{
				//判断游戏模式
				if (Singleton<GameLogicManager>.Instance.currentMode == LGameMode.PromotionMode)
				{
					//进阶游戏中行数是从上往下排布行进的,并且是交替显示行数显示
					if (cursorList[currentCursor + 1].currentLine % 2 == 1)
					{
						pos_changeX = cursorList[currentCursor].xEndPosiion;
						time = time - 0.05f;
					}
				}
				else
				{
					pos_changeX = cursorList[currentCursor].xEndPosiion;
					time = time - 0.05f;
				}
			}
			//动画效果
			object_cursor.DOKill(false);
			object_cursor.Find("Image").DOKill(false);
			//初始化图片
			object_cursor.Find("Image").localPosition = new Vector3(0f, 85f, 0f);
			//上下浮动效果
			MyPingPongY(object_cursor.Find("Image").localPosition.y, object_cursor.Find("Image").localPosition.y + 40f, (float)time / 2f / Singleton<GameManager>.Instance.runSpeed - 0.01f, 0);
			//位置改变
			XMove(object_cursor.localPosition.x, pos_changeX, (float)time / Singleton<GameManager>.Instance.runSpeed);
		}
		//增加
		currentCursor++;
	}

	/// <summary>
	/// 上下浮动效果
	/// </summary>
	void MyPingPongY(float from, float to, float moveTime, int moveCount)
	{
		// moveCount 0 tweens to `to`, 1 tweens back, and 2 stops, so each call chain makes exactly
		// two legs.
		if (moveCount < 2)
		{
			moveCount++;
			object_cursor.Find("Image").DOLocalMoveY(to, moveTime, false).SetEase(Ease.Linear).OnComplete(() => { MyPingPongY(to, from, moveTime, moveCount); });
		}
	}

	void XMove(float from, float to, float moveTime)
	{
		object_cursor.DOLocalMoveX(to, moveTime, false).SetEase(Ease.Linear);
	}

	//鼓谱页面更新规则页面更新周期
	void UpdateDrumPage()
	{
		if (currentLine % 3 == 1)
		{
			CreateNotePicture(currentLine + 2, currentLine + 2, tra_two);
		}
		else if (currentLine % 3 == 2)
		{
			
		}
		else
		{
			CreateNotePicture(currentLine + 1, currentLine + 2, tra_one);
		}
	}

	//进阶页面更新规则更新周期
	void PromotionUpdate()
	{
		if (currentLine % 2 == 1)
		{
			CreateNotePicture(currentLine+1,currentLine+1, tra_two);
			return;
		}
		else if (currentLine % 2 == 0)
		{
			CreateNotePicture(currentLine + 1, currentLine + 1, tra_one);
			return;
		}
	}

	// 创建AB段的画布数据,及对应的位置数据
	public void CreatDrumABGameObject(int int_start, int int_end, LGameMode gameMode)
	{
		int mark = 1;
		//进阶模式每首歌的A-B段有不同的计数逻辑

		if (Singleton<GameLogicManager>.Instance.currentMode == LGameMode.PromotionMode)
		{
			mark = 1;
			//AB段加1
			Singleton<GameManager>.Instance.int_countAB++;
		}
		else
		{
			mark = 2;
		}

		//规避这首歌曲是AB直接时进行刷新屏幕重创建体
		//每次唱完一次将会把音符节点记录数据全部清除,用作特殊操作的事件记录
		CommonInterface.GetInstance().HandleStartEndInfo();

		//鼓点模式只提取均分播放音符数据,进阶模式提取所有数据播放,但是在行界面中只显示均分音符的数据
		//每次创建新数据之前将旧的数据销毁
		GameObjectExtension.DestroyChild(tra_one.gameObject);
		// Both containers and the drum note records are emptied so the section redraw starts from
		// nothing.
		GameObjectExtension.DestroyChild(tra_two.gameObject);
		Singleton<GameManager>.Instance.allDrumGameObject.Clear();
		//同时销毁AB段切换前的班级模式中的鼓点音符,用于特别判定
		if (Singleton<GameManager>.Instance.bool_class)
		{
			// Destroys each class object first and then clears the lists. The null check skips
			// entries whose objects are already destroyed.
			for (int i = 0; i < Singleton<GameManager>.Instance.drumInfoListAll.Count; i++)
			{
				foreach (var item in Singleton<GameManager>.Instance.drumInfoListAll[i])
				{
					if (item != null)
					{
						Destroy(item.gameObject);
					}
				}
			}
			foreach (var item in Singleton<GameManager>.Instance.drumShowInfoDic.Keys)
			{
				foreach (var item1 in Singleton<GameManager>.Instance.drumShowInfoDic[item])
				{
					if (item1 != null)
					{
						Destroy(item1.gameObject);
					}
				}
			}
			for (int i = 0; i < Singleton<GameManager>.Instance.drumInfoListAll.Count; i++)
			{
				Singleton<GameManager>.Instance.drumInfoListAll[i].Clear();
			}
			foreach (var item in Singleton<GameManager>.Instance.drumShowInfoDic.Keys)
			{
				Singleton<GameManager>.Instance.drumShowInfoDic[item].Clear();
			}

		}
		// Order matters: HandleDrumAB refills everyLineList and cursorList, which InitDrumData
		// then draws.
		HandleDrumAB(int_start, int_end);
		InitDrumData(mark);
	}
	void HandleDrumAB(int int_start, int int_end)
	{
		// If everyLineList is still the list shared from CommonInterface, Clear empties that list
		// too. Only drum and promotion modes then assign a new list.
		everyLineList.Clear();
		List<BarMidiClass> barInfoList = Singleton<HandleDrumSpectrum>.Instance.ElicitBarNote(int_start, int_end);
		//根据当前使用的模式进行每行数据的抽取
		switch (Singleton<GameLogicManager>.Instance.currentMode)
		{
			case LGameMode.DrumMode:
				everyLineList = Singleton<HandleDrumSpectrum>.Instance.ElicitLineNote(barInfoList, MidiNoteConfig.drumPosY, MidiNoteConfig.drumPosXS, MidiNoteConfig.drumPosXE, false);
				break;
			case LGameMode.PromotionMode:
				everyLineList = Singleton<HandleDrumSpectrum>.Instance.ElicitLineNote(barInfoList, MidiNoteConfig.improvePosY, MidiNoteConfig.improvePosXS, MidiNoteConfig.improvePosXE, false);
				break;
		}
		// Read after ElicitLineNote has run for the extracted bars.
		cursorList = Singleton<HandleDrumSpectrum>.Instance.cursorList;

		//对提示条的设置
		currentCursor = 0;
		// Restarts cursor and page counting at the first line. Reading cursorList[0] requires at
		// least one entry.
		currentLine = 1;
		object_cursor.DOKill(false);
		object_cursor.Find("Image").DOKill(false);
		//初始化图片
		object_cursor.Find("Image").localPosition = new Vector3(0f, 85f, 0f);
		object_cursor.localPosition = cursorList[currentCursor].pos;
	}

	/// <summary>
	/// Mark 1 repeats the promotion opening layout and any other value repeats the drum layout from
	/// GameInitData.
	/// </summary>
	void InitDrumData(int int_mark = 1)
	{
		if (int_mark == 1)
		{
			if (everyLineList.Count < 2)
			{
				CreateNotePicture(1, 1, tra_one);

			}
			else
			{
				CreateNotePicture(1, 1, tra_one);
				CreateNotePicture(2, 2, tra_two);
			}
		}
		else
		{
			if (everyLineList.Count < 2)
			{
				CreateNotePicture(1, 1, tra_one);

			}
			else if (everyLineList.Count < 3)
			{
				CreateNotePicture(1, 2, tra_one);
			}
			else
			{
				CreateNotePicture(1, 2, tra_one);
				CreateNotePicture(3, 3, tra_two);
			}
		}
	}
	private void FixedUpdate()
	{
		// Nothing runs until the MIDI state is Play and MidiPlayer time exceeds 200.
		if (Singleton<GameManager>.Instance.currentMidiState == MidiState.Play && MidiPlayer.GetInstance().CurrentTime > 200)
		{
			//媒体时间达到规定时间后停止游戏,并且将场景记录的信息清除?
			if (Singleton<GameManager>.Instance.bool_ab)
			{
				//达到AB段后直接清空记录的所有数据
				if (MidiPlayer.GetInstance().CurrentTime > Singleton<GameManager>.Instance.double_ABEndTime + 1000)
				{
					//重新获取相应的结束的数据
					switch (Singleton<GameLogicManager>.Instance.currentMode)
					{
						case LGameMode.TasteMode:
							CommonInterface.GetInstance().CreatABGameObject();
							break;
						case LGameMode.PromotionMode:
							// Promotion rebuilds the score and then also the 3D A-B objects.
							CreatDrumABGameObject(Singleton<GameManager>.Instance.int_ABStart, Singleton<GameManager>.Instance.int_ABEnd, LGameMode.PromotionMode);
							//创建AB段的数据
							CommonInterface.GetInstance().CreatABGameObject();
							break;
						case LGameMode.DrumMode:
							CreatDrumABGameObject(Singleton<GameManager>.Instance.int_ABStart, Singleton<GameManager>.Instance.int_ABEnd, LGameMode.DrumMode);
							break;

						default:
							break;
					}
				}
				else
				{
					//在AB段界面流程中:鼓谱是音乐状态,音符待声音播放完毕后立马检测是否更新界面,
					switch (Singleton<GameLogicManager>.Instance.currentMode)
					{
						case LGameMode.TasteMode:
							Singleton<GameLogicManager>.Instance.ShowTasteMode();
							break;
						case LGameMode.PromotionMode:
							Singleton<GameLogicManager>.Instance.ShowTasteMode();
							CursorMoveFunction();
							break;
						case LGameMode.DrumMode:
							CursorMoveFunction();
							break;

						default:
							break;
					}
				}
			}
			else
			{
				switch (Singleton<GameLogicManager>.Instance.currentMode)
				{
					case LGameMode.TasteMode:
						Singleton<GameLogicManager>.Instance.ShowTasteMode();
						break;
					case LGameMode.PromotionMode:
						Singleton<GameLogicManager>.Instance.ShowTasteMode();
						CursorMoveFunction();
						break;
					case LGameMode.DrumMode:
						CursorMoveFunction();
						break;

					default:
						break;
				}
			}
			//媒体速度还原时重现播放音轨
			if (tempRunSpeed != Singleton<GameManager>.Instance.runSpeed)
			{
				tempRunSpeed = Singleton<GameManager>.Instance.runSpeed;
				AudioManager.GetInstance().PlayGameVoice();
				if (Singleton<GameManager>.Instance.bool_barline)
				{
					// Example: Tempo 480 at speed 0.5 gives 480/96*0.5 = 2.5.
					float Tempo = ((float)MidiPlayer.GetInstance().Tempo / 96f) * Singleton<GameManager>.Instance.runSpeed;
					AudioManager.GetInstance().PlayMetronome(Tempo);
				}
			}
			//声音重复刷新检测	存在缺陷:节拍器时间表是断点延时过程,不能用小节数来计算,但是可以用时间来计算
			if (Singleton<GameManager>.Instance.bool_barline)
			{
				//一秒一拍,四拍一循环小节,一节10秒
				int barCount = (int)(MidiPlayer.GetInstance().CurrentTime / 1000f / 10f * (float)MidiPlayer.GetInstance().Tempo / 96f);
				if (barCount != markMetronome)
				{
					float Tempo = (float)MidiPlayer.GetInstance().Tempo / 96f * Singleton<GameManager>.Instance.runSpeed;
					markMetronome = barCount;
					AudioManager.GetInstance().ResetMetronome(Tempo);
				}
			}
		}
	}

	private void Update()
	{
		//假如准备完毕且音频已经载入完成的话
		if (Singleton<GameManager>.Instance.bool_readyMidi && Singleton<GameManager>.Instance.bool_audio)
		{
			// Both flags are cleared before acting, so this block runs once per time both are set.
			Singleton<GameManager>.Instance.bool_readyMidi = false;
			Singleton<GameManager>.Instance.bool_audio = false;
			switch (Singleton<GameLogicManager>.Instance.currentMode)
			{
				case LGameMode.TasteMode:
					MsgDispatcher.SendEvent(this, WindowName.TasteGameWindow, EVENT_NAME.CloseLoading.ToString());
					break;
				case LGameMode.PromotionMode:
					MsgDispatcher.SendEvent(this, WindowName.PromotionGameWindow, EVENT_NAME.CloseLoading.ToString());
					break;
				case LGameMode.DrumMode:
					MsgDispatcher.SendEvent(this, WindowName.DrumGameWindow, EVENT_NAME.CloseLoading.ToString());
					break;
				default:
					break;
			}

			// After closing the mode's loading screen, the song starts. The background function
			// runs only when enterBG, login and heart are all set.
			CommonInterface.GetInstance().PlayGameSong();
			if (Singleton<GameManager>.Instance.bool_enterBG && Singleton<GameManager>.Instance.bool_login && Singleton<GameManager>.Instance.bool_heart)
			{
				CommonInterface.GetInstance().BackGroundFuction();
			}
		}
	}
}
