/*
 * Drives the grade-test screen, where a grade toggle and a basic/song toggle together pick one
 * exam level whose songs are then loaded into the window. The exam info for the current course is
 * cached in GameManager.examInfo, keyed by courseId. On enable, a course with no cached info is
 * fetched from the server; the response is cached and the toggles are reset to their first
 * entries. Any toggle switching on runs ChangeAction, which looks up the level id for the checked
 * pair and asks GetSongManager to fill the window. Dispatched messages mark songs or levels as
 * passed, or untick a song's toggle.
 */
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using PEUtils;
using UnityEngine;
using UnityEngine.UI;

public class GradeTestWindow : BaseUIWindow
{
	private GameManager manager;
	private Transform baseAndsong;
	private Transform gradeGrid;
	private Transform windowGrid;
	private Transform modeBtn;
	private Transform speed;
	private Transform window;

	private Scrollbar gradeBar;

	private GameObject back;
	private GameObject explain;
	private GameObject ExplainImage;
	private GameObject close;
	private Image title;

	void Awake()
	{
		CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
		// The handlers take their argument from obj[0]: a string song name for PassSong, an int
		// grade index for PassLevel, and a TeahomeworkSongInfo for DeleteData.
		MsgDispatcher.RegisterEvent(this, WindowName.GradeTestWindow, "PassSong", ChangeSongPass);
		MsgDispatcher.RegisterEvent(this, WindowName.GradeTestWindow, "PassLevel", ChangeLevelPass);
		MsgDispatcher.RegisterEvent(this, WindowName.GradeTestWindow, "DeleteData", DeleteData);
		manager = GameManager.Instance;
		Init();
		if (GameManager.Instance.screenRatio == ScreenRatio.ratio1080)
		{
			// On 1080 screens the back button is shifted by the shared pos1080 offset.
			back.transform.localPosition -= WindowManager.Instance.pos1080;
		}
	}

	void ChangeSongPass(object[] obj)
	{
		PassSong((string)obj[0]);
	}

	void ChangeLevelPass(object[] obj)
	{
		PassLevel((int)obj[0]);
	}

	public void DeleteData(object[] param)
	{
		TeahomeworkSongInfo teahomeworkSongInfo = (TeahomeworkSongInfo)param[0];
		for (int i = 0; i < windowGrid.childCount; i++)
		{
			// Matches a song item by its GameObject name and unticks only the first match.
			if (windowGrid.GetChild(i).gameObject.name == teahomeworkSongInfo.songName)
			{
				windowGrid.GetChild(i).GetComponent<Toggle>().isOn = false;
				break;
			}
		}
	}

	void Init()
	{
		baseAndsong = transform.Find("baseAndsong");
		gradeGrid = transform.Find("grade/grid");
		window = transform.Find("window");
		windowGrid = transform.Find("window/grid");
		modeBtn = transform.Find("ModeBtn");
		speed = transform.Find("speed");
		gradeBar = transform.Find("grade/bar").GetComponent<Scrollbar>();
		title = transform.Find("title").GetComponent<Image>();
		// The title sprite is replaced only when a sprite exists under the course id; otherwise
		// the prefab's sprite stays.
		if (Resources.Load<Sprite>("Image/Title/" + manager.currentSongInfo.courseId) != null)
		{
			title.sprite = Resources.Load<Sprite>("Image/Title/" + manager.currentSongInfo.courseId);
		}
		back = transform.Find("back").gameObject;
		explain = transform.Find("Explain").gameObject;
		ExplainImage = transform.Find("ExplainImage").gameObject;
		close = transform.Find("ExplainImage/close").gameObject;
		// Only a toggle turning on triggers a reload; turning off does nothing, so unticking
		// during a reset loads no songs.
		for (int i = 0; i < baseAndsong.childCount; i++)
		{
			baseAndsong.GetChild(i).GetComponent<Toggle>()
				.onValueChanged.AddListener(delegate(bool isOn)
				{
					if (isOn)
					{
						ChangeAction();
					}
				});
		}

		for (int i = 0; i < gradeGrid.childCount; i++)
		{
			gradeGrid.GetChild(i).GetComponent<Toggle>()
				.onValueChanged.AddListener(delegate(bool isOn)
				{
					if (isOn)
					{
						ChangeAction();
					}
				});
		}
	}

	void OnEnable()
	{
		GameManager.Instance.ChooseWindowName = WindowName.GradeTestWindow;
		// During homework assignment, the song-selection window opens alongside this one.
		if (GameManager.Instance.IsAssignHomework)
		{
			OpenUIWindow(WindowName.SelectSongWindow.ToString());
		}

		// With cached info, the toggles are reset only after a back press set isReset or during
		// homework; otherwise the previous selection stays.
		if (manager.examInfo.ContainsKey(manager.currentSongInfo.courseId))
		{
			if (manager.isReset || GameManager.Instance.IsAssignHomework)
			{
				SetSomthing();
			}
		}
		else
		{
			MidaFenGameNet.GetInstance().GetExamInfo(manager.currentSongInfo.courseId, ExamInfoServer);
		}
	}

	void ExamInfoServer(JsonData data)
	{
		ProxyExamInfo proxyExamInfo = new ProxyExamInfo();
		JsonData resultData = data["examInfo"];
		List<ExamInfo> examInfoList = JsonMapper.ToObject<List<ExamInfo>>(resultData.ToJson());
		for (int i = 0; i < examInfoList.Count; i++)
		{
			// The two exam groups are told apart by their exact type name; an entry with any other
			// name is ignored, and a missing group leaves its field unset.
			if (examInfoList[i].examTypeName == "基本功")
			{
				proxyExamInfo.baseInfo = examInfoList[i];
			}

			if (examInfoList[i].examTypeName == "曲目练习")
			{
				proxyExamInfo.songInfo = examInfoList[i];
			}
		}

		// Add throws if the course id is already present, so this relies on the fetch being made
		// only when the key is absent.
		manager.examInfo.Add(manager.currentSongInfo.courseId, proxyExamInfo);
		SetSomthing();
	}

	private void GradeInfoServer(JsonData data)
	{
		JsonData resultData = data["userGradeInfo"];
		List<GradeInfo> gradeInfos = JsonMapper.ToObject<List<GradeInfo>>(resultData.ToJson());
		manager.gradeInfo.Add(manager.currentSongInfo.courseId, gradeInfos);
		SetSomthing();
	}

	void SetSomthing()
	{
		for (int i = 0; i < modeBtn.childCount; i++)
		{
			modeBtn.GetChild(i).Find("shadow").gameObject.Hide();
			modeBtn.GetChild(i).GetComponent<Toggle>().interactable = true;
			modeBtn.GetChild(i).GetComponent<Toggle>().isOn = false;
		}

		// Unity's Toggle raises onValueChanged only on a real change, so each toggle is switched
		// off first so that switching it on always runs ChangeAction.
		gradeGrid.GetChild(0).GetComponent<Toggle>().isOn = false;
		baseAndsong.GetChild(0).GetComponent<Toggle>().isOn = false;
		gradeGrid.GetChild(0).GetComponent<Toggle>().isOn = true;
		baseAndsong.GetChild(0).GetComponent<Toggle>().isOn = true;
		// A scrollbar value of 1 scrolls the grade list back to the top.
		gradeBar.value = 1;
		if (Resources.Load<Sprite>("Image/Title/" + manager.currentSongInfo.courseId) != null)
		{
			title.sprite = Resources.Load<Sprite>("Image/Title/" + manager.currentSongInfo.courseId);
		}
	}

	/// <summary>
	/// The grade index i selects an entry in examLevelInfo, so the grade list and each exam's level
	/// list must line up by position. Example: grade child 2 and basic/song child 1 are on, so the
	/// song exam's examLevelInfo[2] id is loaded.
	/// </summary>
	private void ChangeAction()
	{
		for (int i = 0; i < gradeGrid.childCount; i++)
		{
			for (int j = 0; j < baseAndsong.childCount; j++)
			{
				if (gradeGrid.GetChild(i).GetComponent<Toggle>().isOn && baseAndsong.GetChild(j).GetComponent<Toggle>().isOn)
				{
					// Only child 0 of baseAndsong means the basic exam; any later child uses the
					// song exam.
					if (j > 0)
					{
						if (manager.examInfo.ContainsKey(manager.currentSongInfo.courseId))
						{
							int id = manager.examInfo[manager.currentSongInfo.courseId].songInfo.examLevelInfo[i].examLevelId;
							manager.SetCurrentSongInfo(4, id);
							GetSongManager.GetInstance().GetSong(window, "courseEle", modeBtn, speed);
						}
					}
					else
					{
						if (manager.examInfo.ContainsKey(manager.currentSongInfo.courseId))
						{
							int id = manager.examInfo[manager.currentSongInfo.courseId].baseInfo.examLevelInfo[i].examLevelId;
							manager.SetCurrentSongInfo(4, id);
							GetSongManager.GetInstance().GetSong(window, "courseEle", modeBtn, speed);
						}
					}

					// This break leaves only the inner loop; the outer loop keeps checking the
					// remaining grades.
					break;
				}
			}
		}
	}

	void Start()
	{
		// Back opens the lesson window, clears every selection and sets isReset so the next enable
		// resets the toggles again.
		RegisterEventClick(back, (GameObject go) =>
		{
			OpenUIWindow(WindowName.LessonWindow.ToString());
			for (int i = 0; i < gradeGrid.childCount; i++)
			{
				gradeGrid.GetChild(i).GetComponent<Toggle>().isOn = false;
			}

			for (int i = 0; i < baseAndsong.childCount; i++)
			{
				baseAndsong.GetChild(i).GetComponent<Toggle>().isOn = false;
			}

			manager.isReset = true;
		}, false);


		RegisterEventClick(explain, (GameObject go) => { ExplainImage.Show(); });

		RegisterEventClick(close, (GameObject go) => { ExplainImage.Hide(); });
	}

	void PassSong(string songName)
	{
		for (int i = 0; i < windowGrid.childCount; i++)
		{
			if (windowGrid.GetChild(i).name == songName)
			{
				// Every song item with a matching name gets its pass mark shown, not just the
				// first.
				windowGrid.GetChild(i).Find("pass").gameObject.Show();
			}
		}
	}

	void PassLevel(int gradeLevel)
	{
		// The grade index is a child position in the grade grid; an index past the last child
		// throws.
		gradeGrid.GetChild(gradeLevel).Find("win").gameObject.Show();
	}

	void OnDisable()
	{
		for (int i = 0; i < modeBtn.childCount; i++)
		{
			// Mode toggles are cleared on every disable, so no mode stays selected when the window
			// is reopened.
			modeBtn.GetChild(i).GetComponent<Toggle>().isOn = false;
		}

		ExplainImage.Hide();
	}


	public override void ResetWindow()
	{
		ExplainImage.Hide();
		for (int i = 0; i < gradeGrid.childCount; i++)
		{
			gradeGrid.GetChild(i).GetComponent<Toggle>().isOn = false;
		}

		for (int i = 0; i < baseAndsong.childCount; i++)
		{
			baseAndsong.GetChild(i).GetComponent<Toggle>().isOn = false;
		}
	}
}
