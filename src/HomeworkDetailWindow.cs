/*
 * Lists practice results for the current homework, one row per record. Each time the window is
 * enabled, it destroys the old rows, sets the scroll bar to 1 and requests details for
 * GameManager.homeworkListInfo.homeworkId. InfoServer receives the JSON reply, and CreatPrefab
 * instantiates a row under grid for each record. A row's correct button opens
 * ErrorCorrectionWindow for that record, or shows a tip when the row has no record.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HomeworkDetailWindow : BaseUIWindow
{
	private Transform window;
	private Transform grid;
	private Transform bar;

	private GameObject btn_back;
	GameObject noWindow;
	int homeworkId;
	List<PracticeDetailnfo> practiceDetailInfo; 

	private void Awake()
	{
		CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
		window = transform.Find("Window");
		grid = transform.Find("Window/grid");
		bar = transform.Find("Window/bar");
		btn_back = transform.Find("Btn_Back").gameObject;
		noWindow = transform.Find("noWindow").gameObject;
		EventTriggerListener.Get(btn_back).onClick = (go) =>
		{
			OpenUIWindow(WindowName.HomeWorkSongWindow.ToString());
		};
	}

	private void OnEnable()
	{
		// Destroy takes effect at the end of the frame, so childCount does not shrink during the
		// loop and the forward index reaches every old row.
		for (int i = 0; i < grid.childCount; i++)
		{
			Destroy(grid.GetChild(i).gameObject);
		}
		bar.GetComponent<Scrollbar>().value = 1;
		MidaFenGameNet.GetInstance(null).HomeworkSongDetail(Singleton<GameManager>.Instance.homeworkListInfo.homeworkId, InfoServer);

		Singleton<GameManager>.Instance.ChooseWindowName = WindowName.TeaCheckWindow;
	}

	void InfoServer(JsonData data)
	{
		string code = data["code"].ToString();
		string message = data["message"].ToString();
		// Rows are built only when code is "200" and message is "success". Any other reply leaves
		// the grid empty and noWindow as it was.
		if (code == "200" && message == "success")
		{
			JsonData serviceInfo = data["serviceInfo"];
			// An empty serviceInfo shows noWindow in place of rows.
			if(serviceInfo.Count>0)
			{
				noWindow.Hide();
				// serviceInfo is serialised back to a JSON string so JsonMapper can map the array
				// onto a typed list.
				List<PracticeDetailnfo> tempPracticeDetail = JsonMapper.ToObject<List<PracticeDetailnfo>>(serviceInfo.ToJson());
				for(int i=0;i< tempPracticeDetail.Count;i++)
				{
					CreatPrefab(tempPracticeDetail[i], grid);
				}
			}else
			{
				noWindow.Show();
			}
		}
	}

	//根据传入的数据创建条目
	void CreatPrefab(PracticeDetailnfo tempInfo, Transform par)
	{
		GameObject prefab = Resources.Load("PrefabData/homeworkDetailData") as GameObject;
		GameObject tempTemplate = Instantiate(prefab, par);
		tempTemplate.name = tempInfo.songName;
		tempTemplate.transform.Find("name").GetComponent<Text>().text = tempInfo.studentName;
		tempTemplate.transform.Find("songName").GetComponent<Text>().text = tempInfo.songName;
		tempTemplate.transform.Find("time").GetComponent<Text>().text = tempInfo.praticeTime;
		tempTemplate.transform.Find("speed").GetComponent<Text>().text = tempInfo.speed.ToString();
		tempTemplate.transform.Find("score").GetComponent<Text>().text = tempInfo.score.ToString();
		tempTemplate.transform.Find("miss").GetComponent<Text>().text = tempInfo.miss.ToString();
		Image tempImage = tempTemplate.transform.Find("isComplete").GetComponent<Image>();
		int isConmplete = tempInfo.isComplete;
		if (isConmplete == 1)
		{
			tempImage.sprite = Resources.Load<Sprite>("Image/Homework/yyes");
		}else
		{
			tempImage.sprite = Resources.Load<Sprite>("Image/Homework/xno");
		}
		tempImage.SetNativeSize();

		GameObject object_correct = tempTemplate.transform.Find("correct").gameObject;
		// recordId 0 marks a row with no recording: its button gets MacroPara.ButtonColor and only
		// shows the correction tip.
		if (tempInfo.recordId == 0)
		{
			object_correct.GetComponent<Image>().color = MacroPara.ButtonColor;
			EventTriggerListener.Get(object_correct).onUp = (go) =>
			{
				CommonInterface.GetInstance(null).DisplayTips(TipName.correctTip, null, null, null);
			};
		}else
		{
			object_correct.GetComponent<Image>().color = Color.white;
			int tempRecordId = tempInfo.recordId;
			int tempSongId = tempInfo.songId;
			int tempSpeed = tempInfo.speed;
			EventTriggerListener.Get(object_correct).onUp = (go) =>
			{
				OpenUIWindow(WindowName.ErrorCorrectionWindow.ToString());				
				// InitData receives the arguments in the order 2, recordId, songId, speed; the
				// receiving window reads them by position.
				MsgDispatcher.SendEvent(this, WindowName.ErrorCorrectionWindow, "InitData", new object[] { 2, tempRecordId, tempSongId, tempSpeed });
			};
		}
	}
}
