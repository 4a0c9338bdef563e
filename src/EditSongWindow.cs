/*
 * Edits one homework song entry and writes the result back into GameManager.teaSongInfoList.
 * InitData receives a TeahomeworkSongInfo through MsgDispatcher, copies its speed, condition and
 * study mode into the int_ fields, and turns on the matching toggles. While the window is open,
 * the toggle listeners, speed buttons and input-field listener change those fields. Confirm copies
 * them onto the list entry with the same songId, closes the window and asks EditHomeworkWindow to
 * refresh. InitData has to arrive before confirm is pressed, because the listeners and confirm
 * read tempSongInfo.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EditSongWindow : BaseUIWindow
{
	private Transform par_condition;
	private Transform par_studyType;
	private Text text_songName;
	private Text text_speed;
	private Text text_score;
	private InputField conditionNumber;
	private GameObject btn_cancel;
	private GameObject btn_confirm;
	private GameObject btn_add;
	private GameObject btn_down;
	private GameObject speedPage;
	private GameObject speedTips;
	private GameObject percent;
	private GameObject object_toastTip;
	private GameObject typeShadow;
	private int int_condition;
	private int int_studyType;
	private int int_speed;
	/// <summary>
	/// Input-field positions, one per condition toggle. The toggle at child index i moves
	/// conditionNumber to pos[i], so this array covers at most three condition toggles.
	/// </summary>
	private Vector3[] pos;
	private TeahomeworkSongInfo tempSongInfo;

	private void Awake()
	{
		CurrentUIType.uiWindowType = UIWindowType.Fixed;
		MsgDispatcher.RegisterEvent(this, WindowName.EditSongWindow, "InitData", new Action<object[]>(InitData));
		par_condition = transform.Find("condition");
		par_studyType = transform.Find("studyType");
		speedPage = transform.Find("speed").gameObject;
		btn_add = transform.Find("speed/add").gameObject;
		speedTips = transform.Find("speedShadow").gameObject;
		btn_down = transform.Find("speed/down").gameObject;
		btn_confirm = transform.Find("btn_confirm").gameObject;
		btn_cancel = transform.Find("btn_cancel").gameObject;
		object_toastTip = transform.Find("Toast").gameObject;
		text_speed = transform.Find("speed/speed").GetComponent<Text>();
		text_score = transform.Find("score").GetComponent<Text>();
		text_songName = transform.Find("songName").GetComponent<Text>();
		percent = transform.Find("percent").gameObject;
		conditionNumber = transform.Find("inputField_number").GetComponent<InputField>();
		conditionNumber.onValueChanged.AddListener(ConditionNumberListener);
		typeShadow = transform.Find("typeShadow").gameObject;
		pos = new Vector3[] { new Vector3(-45, 46, 0), new Vector3(-45, -37, 0), new Vector3(-45, -118, 0) };

		EventTriggerListener.Get(btn_cancel).onClick = (go) =>
		{
			CloseUIWindow();
		};

		EventTriggerListener.Get(btn_confirm).onClick = (go) =>
		{
			int tempInt = 0;
			// Only a positive whole number is accepted. Empty, non-numeric or zero text shows the
			// toast and leaves the list untouched.
			if (int.TryParse(conditionNumber.text, out tempInt) && tempInt > 0)
			{
				Debug.LogError("tempInt=" + tempInt);
				// Only the first entry with a matching songId is updated. If no entry matches,
				// nothing is written, but the window still closes and the refresh event is still
				// sent.
				for (int i = 0; i < Singleton<GameManager>.Instance.teaSongInfoList.Count; i++)
				{
					if (tempSongInfo.songId == Singleton<GameManager>.Instance.teaSongInfoList[i].songId)
					{
						Singleton<GameManager>.Instance.teaSongInfoList[i].conditions = int_condition;
						Singleton<GameManager>.Instance.teaSongInfoList[i].conditionNumber = tempInt;
						Singleton<GameManager>.Instance.teaSongInfoList[i].studyMode = int_studyType;
						Singleton<GameManager>.Instance.teaSongInfoList[i].speed = int_speed;
						break;
					}
				}
				CloseUIWindow();
				MsgDispatcher.SendEvent(this, WindowName.EditHomeworkWindow, "ReFreshData", null);
			}else
			{
				ToastTipFunction("请完整填写作业信息");
			}
		};

		//速度加减，按下和长按都生效
		EventTriggerListener.VoidDelegate addSpeed = (go) =>
		{
			// Speed stays within 30..300. Because onDown and onPress both call the same delegate,
			// holding the button keeps stepping by one for as long as onPress is raised.
			if (int_speed < 300)
			{
				int_speed++;
				text_speed.text = int_speed.ToString();
			}
		};
		EventTriggerListener.VoidDelegate downSpeed = (go) =>
		{
			if (int_speed > 30)
			{
				int_speed--;
				text_speed.text = int_speed.ToString();
			}
		};
		EventTriggerListener.Get(btn_add).onDown = addSpeed;
		EventTriggerListener.Get(btn_add).onPress = addSpeed;
		EventTriggerListener.Get(btn_down).onDown = downSpeed;
		EventTriggerListener.Get(btn_down).onPress = downSpeed;

		for (int i = 0; i < par_condition.childCount; i++)
		{
			// temp copies i so each lambda keeps its own 1-based toggle number; capturing the loop
			// variable directly would hand every listener the final value.
			int temp = i + 1;
			par_condition.GetChild(i).GetComponent<Toggle>().onValueChanged.AddListener((isOn) =>
			{
				if (isOn)
				{
					int_condition = temp;
					// Example: the third toggle sets int_condition to 3, moves the field to
					// pos[2], and clears it before writing 95 with the percent sign shown; toggles
					// 1 and 2 clear the field and hide the sign.
					conditionNumber.GetComponent<RectTransform>().localPosition = pos[temp - 1];
					conditionNumber.text = string.Empty;
					if (temp == 3)
					{
						percent.Show();
						conditionNumber.text = "95";
					}else
					{
						percent.Hide();
					}
				}
			});
		}
		for (int i = 0; i < par_studyType.childCount; i++)
		{
			int temp = i + 1;
			par_studyType.GetChild(i).GetComponent<Toggle>().onValueChanged.AddListener((isOn) =>
			{
				if (isOn)
				{
					int_studyType = temp;
				}
			});
		}
	}

	private void InitData(object[] param)
	{
		tempSongInfo = (TeahomeworkSongInfo)param[0];
		text_speed.text = tempSongInfo.speed.ToString();
		text_songName.text = string.Empty + tempSongInfo.songName;
		text_score.text = tempSongInfo.score.ToString();
		int_speed = tempSongInfo.speed;
		int_condition = tempSongInfo.conditions;
		int_studyType = tempSongInfo.studyMode;
		// Every toggle is switched off first, so turning the saved one on below always raises
		// onValueChanged(true). That runs the listener that sets int_condition, moves the field
		// and resets its text.
		for (int i = 0; i < par_condition.childCount; i++)
		{
			par_condition.GetChild(i).GetComponent<Toggle>().isOn = false;
		}
		for (int i = 0; i < par_studyType.childCount; i++)
		{
			par_studyType.GetChild(i).GetComponent<Toggle>().isOn = false;
		}
		// conditions and studyMode are used as 1-based child indexes, so they must lie between 1
		// and each parent's child count.
		par_condition.GetChild(tempSongInfo.conditions - 1).GetComponent<Toggle>().isOn = true;
		par_studyType.GetChild(tempSongInfo.studyMode - 1).GetComponent<Toggle>().isOn = true;
		// This is set after the toggles because the condition listener has just cleared the field,
		// or written 95 for condition 3; this line restores the saved number.
		conditionNumber.text = tempSongInfo.conditionNumber.ToString();
		//存在伴奏音频时不能调整速度
		if (Singleton<AliYunManager>.Instance.BoolExistOGG(tempSongInfo.songId + ".ogg"))
		{
			speedTips.SetActive(true);
			speedPage.SetActive(false);
		}else
		{
			speedPage.SetActive(true);
			speedTips.SetActive(false);
		}
		// typeShadow is hidden only when professModeState is 1, and shown for any other value.
		if (tempSongInfo.professModeState == 1)
		{
			typeShadow.Hide();
		}else
		{
			typeShadow.Show();
		}
	}

	/// <summary>
	/// Clamps typed values. Conditions 1 and 2 are capped at the song's score, any other condition
	/// at 100, and 0 becomes 1. Writing conditionNumber.text runs this listener again with the
	/// corrected value, which then passes unchanged. Example: condition 1 with score 80 turns 120
	/// into 80. Empty text is ignored, which is why the toggle listener's clear does nothing here.
	/// </summary>
	private void ConditionNumberListener(string str)
	{
		if (str.Length > 0)
		{
			int number = int.Parse(str);
			if (int_condition == 1 || int_condition == 2)
			{
				if (number == 0)
				{
					conditionNumber.text = "1";
				}
				if (number > tempSongInfo.score)
				{
					conditionNumber.text = tempSongInfo.score.ToString();
				}
			}else
			{
				if (number == 0)
				{
					conditionNumber.text = "1";
				}
				if (number > 100)
				{
					conditionNumber.text = "100";
				}
			}
		}
	}

	/// <summary>
	/// The toast stays up for 2.5 seconds, then its text is cleared and action runs if given.
	/// Overlapping calls start separate coroutines that share the one toast object.
	/// </summary>
	public void ToastTipFunction(string info, Action action = null)
	{
		StartCoroutine(ShowToastTip(info, action));
	}

	private IEnumerator ShowToastTip(string info, Action action = null)
	{
		object_toastTip.Show();
		object_toastTip.transform.Find("Text").GetComponent<Text>().text = info;
		yield return new WaitForSeconds(2.5f);
		object_toastTip.Hide();
		object_toastTip.transform.Find("Text").GetComponent<Text>().text = string.Empty;
		if (action != null)
		{
			action();
		}
	}
}
