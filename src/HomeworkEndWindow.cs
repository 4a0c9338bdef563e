/*
 * Shows the result screen after a homework practice run. OnEnable plays the game-over sound and
 * copies the run totals from GameManager. It then reads the homework and song completion flags to
 * choose the win or lose panel, the tip text and whether continue appears, and it may mark the
 * song or homework complete. Update animates the score images with random numbers for int_alltime
 * seconds of unscaled time before showing the real score. OnDisable blanks the screen and resets
 * GameManager's MIDI data. Continue picks the next unfinished song through CaculateNextSongIndex
 * and opens HomeworkStartWindow.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HomeworkEndWindow : BaseUIWindow
{
	/// <summary>
	/// Score digit images in the order K, H, D, S, passed as a list to SetImageNumber.
	/// </summary>
	List<Image> image_number = new List<Image>();
	private GameObject btn_exit;
	private GameObject btn_again;
	private GameObject btn_continues;
	private GameObject btn_correct;
	GameObject object_Win;
	GameObject object_Lose;
	Text text_maxCombo;
	Text text_perfect;
	Text text_good;
	Text text_miss;
	Text text_Tips;

	Text text_songName;

	/// <summary>
	/// Seconds of the score animation elapsed so far, reset in OnEnable; int_alltime is the
	/// animation length.
	/// </summary>
	private float int_currentTime = 0;
	int int_alltime = 1;
	bool bool_scoreAnimeOver = false;
	private void Awake()
	{
		CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
		btn_exit = transform.Find("Btn/Exit").gameObject;
		btn_again = transform.Find("Btn/Again").gameObject;
		btn_continues = transform.Find("Btn/Continue").gameObject;
		btn_correct = transform.Find("correct").gameObject;
		text_Tips = transform.Find("Tips").GetComponent<Text>();
		object_Win = transform.Find("result/Win").gameObject;
		object_Lose = transform.Find("result/Lose").gameObject;
		text_maxCombo = transform.Find("result/MaxCombo").GetComponent<Text>();
		text_perfect = transform.Find("result/Perfect").GetComponent<Text>();
		text_good = transform.Find("result/Good").GetComponent<Text>();
		text_miss = transform.Find("result/Miss").GetComponent<Text>();
		text_songName = transform.Find("songName/Text").GetComponent<Text>();

		Image image1 = transform.Find("result/Over/K").GetComponent<Image>();
		Image image2 = transform.Find("result/Over/H").GetComponent<Image>();
		Image image3 = transform.Find("result/Over/D").GetComponent<Image>();
		Image image4 = transform.Find("result/Over/S").GetComponent<Image>();
		image_number.Add(image1);
		image_number.Add(image2);
		image_number.Add(image3);
		image_number.Add(image4);

	}

	/// <param name="isDisplay">完成练习并且包含多条练习时，才会显示继续按钮</param>
	private void SetNoTipsThings(bool isDisplay = false)
	{
		// int_state 1 shows the win panel; any other value shows the lose panel.
		if (Singleton<GameManager>.Instance.int_state == 1)
		{
			object_Win.Show();
		}else
		{
			object_Lose.Show();
		}
		text_Tips.gameObject.Hide();
		// When continue is shown, exit and again move down to make room for it; otherwise they
		// take the two-button positions.
		if (isDisplay)
		{
			btn_continues.Show();
			btn_exit.transform.localPosition = new Vector3(-11, -271, 0);
			btn_again.transform.localPosition = new Vector3(-11, -71, 0);
		}else
		{
			btn_continues.Hide();
			btn_exit.transform.localPosition = new Vector3(-11, -140, 0);
			btn_again.transform.localPosition = new Vector3(-11, 60, 0);
		}
	}
	
	private void OnEnable()
	{
		//更改按钮颜色
		if (Singleton<GameManager>.Instance.bool_barline)
		{
			// The tint acts as the enabled flag. The click handler in Start reads the red channel
			// back, and above 0.9 it opens ErrorCorrectionWindow, so white enables it and 0.7 grey
			// only shows the tip.
			btn_correct.GetComponent<Image>().color = new Color(1, 1, 1, 1);
		}else
		{
			btn_correct.GetComponent<Image>().color = new Color(0.7f, 0.7f, 0.7f, 1);

		}
		Singleton<GameManager>.Instance.currentMidiState = MidiState.Stop;
		transform.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/common/GameOver");
		transform.GetComponent<AudioSource>().Play();

		//考虑到作业是否已经完成
		if (Singleton<GameManager>.Instance.homeworkListInfo.isCompleted == 1)
		{
			// isCompleted 1 gives the plain result without continue, and 2 checks the current
			// song. Any other value changes no panel, tip or button placement.
			SetNoTipsThings();
		}else if (Singleton<GameManager>.Instance.homeworkListInfo.isCompleted == 2)
		{
			if(Singleton<GameManager>.Instance.praticeSong.isComplete == 1)
			{
				//这种情况下，只有通过才区分再来一次和继续
				if (Singleton<GameManager>.Instance.int_complete == 1)
				{
					SetNoTipsThings();
				}else
				{
					SetNoTipsThings(true);
				}
			}else
			{
				//未完成作业
				text_Tips.gameObject.Show();
				//该条作业通过
				if (Singleton<GameManager>.Instance.int_complete==1)
				{
					// int_complete 1 marks both the homework and this song complete in
					// GameManager, so the next run of this window takes the isCompleted 1 branch.
					Singleton<GameManager>.Instance.homeworkListInfo.isCompleted = 1;
					text_Tips.text = "恭喜你已完成本次作业！";
					object_Win.Show();
					Singleton<GameManager>.Instance.praticeSong.isComplete = 1;
					btn_continues.Hide();
					btn_exit.transform.localPosition = new Vector3(-11, -140, 0);
					btn_again.transform.localPosition = new Vector3(-11, 60, 0);
				}else
				{
					//这种通过是自由练习的通过
					//如果作业中共5条，只完成1条
					//进入自由练习，到通过
					if(Singleton<GameManager>.Instance.int_state==1)
					{
						Singleton<GameManager>.Instance.praticeSong.isComplete = 1;
						text_Tips.text = "恭喜你已完成作业中该条练习！";
						object_Win.Show();
						btn_continues.Show();
						btn_exit.transform.localPosition = new Vector3(-11, -271, 0);
						btn_again.transform.localPosition = new Vector3(-11, -71, 0);
					}else
					{
						btn_continues.Hide();
						text_Tips.text = "很遗憾该条作业未达到老师要求!";
						object_Lose.Show();
						btn_exit.transform.localPosition = new Vector3(-11, -140, 0);
						btn_again.transform.localPosition = new Vector3(-11, 60, 0);
					}
				}		
			}
		}
		// The score animation counts Time.unscaledDeltaTime, so its length does not depend on the
		// time scale set here.
		Time.timeScale = 1;
		int_currentTime = 0;
		bool_scoreAnimeOver = false;
		text_maxCombo.text = Singleton<GameManager>.Instance.int_maxCombo.ToString();
		text_perfect.text = Singleton<GameManager>.Instance.int_perfect.ToString();
		text_good.text = Singleton<GameManager>.Instance.int_good.ToString();
		text_miss.text = Singleton<GameManager>.Instance.int_miss.ToString();
		text_songName.text = Singleton<GameManager>.Instance.praticeSong.songName;
	}

	private void Start()
	{
		RegisterEventClick(btn_correct, (go) =>
		{
            if (btn_correct.GetComponent<Image>().color.r > 0.9f)
            {
				OpenUIWindow(WindowName.ErrorCorrectionWindow.ToString());
				MsgDispatcher.SendEvent(this, WindowName.ErrorCorrectionWindow, "InitData", new object[] { 5 });
			}else
            {
				CommonInterface.GetInstance(null).DisplayTips(TipName.correctTip, null, null, null);
			}
        }, false);

        EventTriggerListener.Get(btn_exit).onClick = (go) =>
        {
			AudioManager.GetInstance(null).PlayBGM();
			OpenUIWindow(WindowName.HomeWorkSongWindow.ToString());

		};

        EventTriggerListener.Get(btn_again).onClick = (go) =>
        {
			//再练一次
			MidaFenGameNet.GetInstance(null).SaveHomeWork(1, Singleton<GameManager>.Instance.homeworkListInfo.homeworkId, CommonInterface.GetInstance(null).StartSaveHomework);
        };
		//每一小节的情况下才会存在继续按钮
		//所有曲子都已通过、没通过自由练习不要让点击
        EventTriggerListener.Get(btn_continues).onClick = (go) =>
        {
			//找到下一首学习的曲子
			//存在未完成或未通过练习,则考虑剩下的曲子
			bool bool_complete = false;
			// This only checks whether some entry still has isComplete 0 or 2; if none does,
			// continue does nothing.
			for (int i=0;i<Singleton<GameManager>.Instance.praticeSongInfo.Count;i++)
			{
				if(Singleton<GameManager>.Instance.praticeSongInfo[i].isComplete==2 ||
					Singleton<GameManager>.Instance.praticeSongInfo[i].isComplete == 0)
				{
					//没有完成
					Debug.LogError("还有未完成="+i);
					bool_complete = true;
					break;
				}
			}
			//存在未完成的曲目
			if(bool_complete)
			{
				//找到下一首学习的曲子
				if (Singleton<GameManager>.Instance.praticeSong!=null)
				{
					// praticeSong.index is parsed from a string and used as the starting list
					// position. When praticeSong is null, the search is skipped and
					// HomeworkStartWindow opens with praticeSong left as it is.
					int nextIndex = int.Parse(Singleton<GameManager>.Instance.praticeSong.index);
					int dataCount = Singleton<GameManager>.Instance.praticeSongInfo.Count;
					Debug.LogError("index=" + nextIndex + "dataCount=" + dataCount);

					CaculateNextSongIndex(nextIndex, dataCount);
				}
				OpenUIWindow(WindowName.HomeworkStartWindow.ToString());
			}		
			
        };
	}

	/// <summary>
	/// Starts at index and walks forward, wrapping to 0 after the last entry, until an entry with
	/// isComplete 0 or 2 becomes praticeSong. The caller's check that such an entry exists is what
	/// ends the recursion. Example: dataCount 3, start 2 complete, entry 0 incomplete: 2 fails,
	/// wraps to 0, and picks entry 0.
	/// </summary>
	void CaculateNextSongIndex(int index, int dataCount)
	{
		if (Singleton<GameManager>.Instance.praticeSongInfo[index].isComplete == 2 ||
				Singleton<GameManager>.Instance.praticeSongInfo[index].isComplete == 0)
		{
			//找到下一首存在问题的曲子
			Singleton<GameManager>.Instance.praticeSong = Singleton<GameManager>.Instance.praticeSongInfo[index];
			return;
		}
		//pratice_song中的index，从1开始
		if (index < dataCount - 1)
		{
			index++;
		}
		else
		{
			//那么从第一首开始
			index = 0;
		}
		CaculateNextSongIndex(index, dataCount);
	}

	// Update is called once per frame
	void Update()
	{
		if (!bool_scoreAnimeOver)
		{
			// Until int_alltime (1 second) passes, each frame shows a random 0..9998, since
			// Random.Range's int maximum is exclusive. After that, int_gameScore is shown once and
			// the animation stops.
			int_currentTime += Time.unscaledDeltaTime;
			if (int_currentTime < int_alltime)
			{
				Singleton<GameManager>.Instance.SetImageNumber(UnityEngine.Random.Range(0, 9999), image_number, Singleton<GameLogicManager>.Instance.GameOverNumberList);
			}
			else
			{
				bool_scoreAnimeOver = true;
				Singleton<GameManager>.Instance.SetImageNumber(Singleton<GameManager>.Instance.int_gameScore, image_number, Singleton<GameLogicManager>.Instance.GameOverNumberList);
			}
		}
	}

	private void OnDisable()
	{
		text_maxCombo.text = string.Empty;
		text_perfect.text = string.Empty;
		text_good.text = string.Empty;
		text_miss.text = string.Empty;
		Singleton<GameManager>.Instance.SetImageNumber(0, image_number, Singleton<GameLogicManager>.Instance.GameOverNumberList);

		Singleton<GameManager>.Instance.ReSetMIDIData();
		// Both panels are hidden here because OnEnable only ever shows one of them and never hides
		// the other.
		object_Win.Hide();
		object_Lose.Hide();
	}
}
