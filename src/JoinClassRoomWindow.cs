/*
 * Lists classrooms the user can join, loading them from the server one page at a time into a grid.
 * Each enable or Refresh restarts at page 1, and dragging the list to its bottom requests the next
 * page while pages remain. Each response adds one joinable item per room; Join stores the room's
 * number and address in GameManager and asks the server to enter. Back refreshes the user's coin
 * balances before returning to the main window.
 */
using System;
using System.Collections.Generic;
using LitJson;
using PEUtils;
using UnityEngine;
using UnityEngine.UI;

public class JoinClassRoomWindow : BaseUIWindow
{
	private GameObject window;
	private GameObject scrollbar;
	private GameObject grid;
	private GameObject noClassRoom;
	private GameObject back;
	/// <summary>
	/// Next page to request, 1-based; it advances only when a response is accepted.
	/// </summary>
	private int page = 1;
	/// <summary>
	/// Total page count reported by the last accepted response.
	/// </summary>
	private int sumPage;
	/// <summary>
	/// Page number the server says it returned.
	/// </summary>
	private int getPage;

	void Awake()
	{
		CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
		window = transform.Find("Window").gameObject;
		scrollbar = transform.Find("Scrollbar").gameObject;
		grid = transform.Find("Window/grid").gameObject;
		noClassRoom = transform.Find("NoClassRoom").gameObject;
		back = transform.Find("Back").gameObject;
		if (GameManager.Instance.screenRatio == ScreenRatio.ratio1080)
		{
			back.transform.localPosition -= WindowManager.Instance.pos1080;
		}
	}

	void OnEnable()
	{
		GameManager.Instance.isOneMore = false;
		SocketUnity.GetInstance().isClassSong = false;
		// Restarting at page 1 matches OnDisable, which cleared the previous items.
		page = 1;
		MidaFenGameNet.GetInstance().ClassRoomInfo(page, ClassRoomInfoServer);
		scrollbar.GetComponent<Scrollbar>().value = 1;
	}

	void Start()
	{
		RegisterEventClick("Back", (GameObject go) =>
		{
			if (GameManager.Instance.setVoice == SetVoice.open)
			{
				AudioManager.GetInstance().ReSetBGMVolume();
			}
			
			GameManager.Instance.isOneMore = false;
			// The main window opens only from the GetMoney callback, after a successful response.
			MidaFenGameNet.GetInstance().GetMoney(GetMoney);
		}, false);
		
		RegisterEventClick("Record", (GameObject go) =>
		{
			OpenUIWindow(WindowName.ClassRoomRecordWindow.ToString());
		});
		
		RegisterEventClick("Refresh", (GameObject go) =>
		{
			page = 1;
			if (grid.transform.childCount > 0)
			{
				for (int i = 0; i < grid.transform.childCount; i++)
				{
					// Destroy takes effect at the end of the frame, so childCount stays fixed and
					// every child is removed.
					Destroy(grid.transform.GetChild(i).gameObject);
				}
			}
			MidaFenGameNet.GetInstance().ClassRoomInfo(page, ClassRoomInfoServer);
		});

		EventTriggerListener.Get(window).SetScaleChange(false).my_DragEnd = (GameObject go) =>
		{
			// Scrollbar value 0 is the bottom of the list.
			if (scrollbar.GetComponent<Scrollbar>().value == 0 && page <= sumPage)
			{
				MidaFenGameNet.GetInstance().ClassRoomInfo(page, ClassRoomInfoServer);
			}
		};
	}

	void ClassRoomInfoServer(JsonData data)
	{
		string code = data["code"].ToString();
		string message = data["message"].ToString();
		if (code == "200" && message == "success")
		{
			JsonData classRoomData = data["classRoomInfo"];
			sumPage = int.Parse(data["sumPage"].ToString());
			getPage = int.Parse(data["currentPage"].ToString());
			// A response for a page already added (currentPage below page) is ignored, which keeps
			// repeated drags from duplicating items.
			if (page <= getPage)
			{
				List<ClassRoomInfo> classRoomInfos =
					JsonMapper.ToObject<List<ClassRoomInfo>>(classRoomData.ToJson());
				Debug.LogError("教室数量=="+classRoomInfos.Count);
				if (classRoomInfos.Count > 0)
				{
					window.Show();
					noClassRoom.Hide();
					// Two rooms or fewer are aligned to the upper left.
					if (classRoomInfos.Count <= 2)
					{
						grid.transform.GetComponent<GridLayoutGroup>().childAlignment = TextAnchor.UpperLeft;
					}
					for (int i = 0; i < classRoomInfos.Count; i++)
					{
						ClassRoomInfo classroomInfo = classRoomInfos[i];
						GameObject g = Resources.Load<GameObject>("PrefabData/classRoomData");
						if (g != null)
						{
							Debug.LogError("1111page==="+page);
							GameObject go = Instantiate(g, grid.transform);
							go.name = classroomInfo.teacherName;
							go.transform.Find("number").GetComponent<Text>().text = classroomInfo.classNumber;
							go.transform.Find("teacher").GetComponent<Text>().text = classroomInfo.teacherName;
							GameObject joinGo = go.transform.Find("join").gameObject;
							// The closure captures this iteration's classroomInfo, so each Join
							// button enters its own room.
							EventTriggerListener.Get(joinGo).onUp = (GameObject _go) =>
							{
								GameManager.Instance.classRoomInfo.classNumber = classroomInfo
									.classNumber;
								GameManager.Instance.classRoomInfo.ipAdd =
									classroomInfo.ipAdd;
								MidaFenGameNet.GetInstance().EnterOrQuitClassRoom(GameManager.Instance.classRoomInfo.classNumber,
									1, GameInterface.GetInstance().EnterClassRoom);
							};
						}
					}
				}
				else
				{
					// An empty later page keeps the existing list; only an empty first page shows
					// the no-classroom view.
					if (page == 1)
					{
						window.Hide();
						noClassRoom.Show();
					}
				}

				page++;
			}
		}
	}


	void GetMoney(JsonData data)
	{
		string code = data["code"].ToString();
		string message = data["message"].ToString();
		if (code == "200" && message == "success")
		{
			JsonData moneyInfoData = data["moneyInfo"];
			GameManager.Instance.userInfo.goldCoin = int.Parse(moneyInfoData["practiceCoin"].ToString());
			GameManager.Instance.userInfo.gameCoin = int.Parse(moneyInfoData["gameCoin"].ToString());
			GameManager.Instance.userInfo.totalIntegral = int.Parse(data["totalIntegral"].ToString());
			OpenUIWindow(WindowName.MainWindow.ToString());
		}
	}

	void OnDisable()
	{
		if (grid.transform.childCount > 0)
		{
			for (int i = 0; i < grid.transform.childCount; i++)
			{
				Destroy(grid.transform.GetChild(i).gameObject);
			}
		}
	}
}
