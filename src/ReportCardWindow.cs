/*
 * Shows a report card of the logged-in user's study statistics and rankings. Awake caches the text
 * fields and wires the back and share buttons. Each OnEnable requests the card data, and
 * ServerInfo fills the texts and QR image only when the reply has code 200 and message success.
 * Sharing hides both buttons around a screenshot, restores them and then opens the share window.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LitJson;

public class ReportCardWindow : BaseUIWindow
{
	Text text_name;
	Text text_joinTime;
	Text text_firstSong;
	Text text_dayNum;

	Text text_songNum;
	Text text_timeNum;
	Text text_practiceNum;

	Text text_confirmNum;
	Text text_pkNum;
	Text text_fullSongNum;

	Text text_invateNum;
	Text text_integralNum;

	Text text_world;
	Text text_worldNum;
	Text text_confirm;
	Text text_confirm_num;
	Text text_pk;
	Text text_pk_num;

	GameObject btn_back;
	GameObject qrCode;
	GameObject btn_share;

	void Awake()
	{
		CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
		text_name = transform.Find("Title/Name").GetComponent<Text>();
		text_joinTime = transform.Find("Title/JoinTime").GetComponent<Text>();
		text_firstSong = transform.Find("Title/FirstSong").GetComponent<Text>();
		text_dayNum = transform.Find("Title/DayNum").GetComponent<Text>();

		text_confirmNum = transform.Find("Record/ConfirmNum").GetComponent<Text>();
		text_practiceNum = transform.Find("Record/PracticeNum").GetComponent<Text>();
		text_timeNum = transform.Find("Record/TimeNum").GetComponent<Text>();
		text_songNum = transform.Find("Record/SongNum").GetComponent<Text>();
		text_pkNum = transform.Find("Record/PkNum").GetComponent<Text>();
		text_fullSongNum = transform.Find("Record/FullSongNum").GetComponent<Text>();
		text_invateNum = transform.Find("Record/InvateNum").GetComponent<Text>();
		text_integralNum = transform.Find("Record/IntegralNum").GetComponent<Text>();
		text_world = transform.Find("Rank/World").GetComponent<Text>();
		text_worldNum = transform.Find("Rank/World/Num").GetComponent<Text>();
		text_confirm = transform.Find("Rank/Confirm").GetComponent<Text>();
		text_confirm_num = transform.Find("Rank/Confirm/Num").GetComponent<Text>();
		text_pk = transform.Find("Rank/Pk").GetComponent<Text>();
		text_pk_num = transform.Find("Rank/Pk/Num").GetComponent<Text>();
		btn_back = transform.Find("Btn_Back").gameObject;
		qrCode = transform.Find("QRcode").gameObject;
		btn_share = transform.Find("share").gameObject;

		EventTriggerListener.Get(btn_back).SetScaleChange(false).onClick = (GameObject go) =>
		{
			OpenUIWindow(WindowName.MyResultWindow.ToString());
		};

		// On the Windows player or editor the share button starts hidden, though its handler below
		// is still registered.
		if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform ==RuntimePlatform.WindowsEditor)
		{
			btn_share.Hide();
		}

		// Fires on pointer up rather than click. Both buttons are hidden only for the duration of
		// the CaptureScreenshot call and are shown again before ShareWindow opens.
		EventTriggerListener.Get(btn_share).SetScaleChange(false).onUp = (GameObject go) =>
		{
			btn_back.Hide();
			btn_share.Hide();
			Singleton<GameManager>.Instance.CaptureScreenshot(1920, 1080, 0, 0);
			btn_share.Show();
			btn_back.Show();
			OpenUIWindow(WindowName.ShareWindow.ToString());
		};

	}

	/// <summary>
	/// Requests data on every enable. Texts keep earlier values until a successful reply arrives,
	/// and a failed reply leaves them unchanged.
	/// </summary>
	void OnEnable()
	{
		MidaFenGameNet.GetInstance().GetReportCardInfo(ServerInfo);
	}

	/// <summary>
	/// Maps serviceInfo onto ReportCardInfo by serializing it back to JSON and parsing it. Rank and
	/// count fields go through ToString, while the percent fields are assigned directly and so must
	/// already be strings. The QR sprite is built from shareUrl.
	/// </summary>
	public void ServerInfo(JsonData data)
	{
		string str_code = data["code"].ToString();
		string str_message = data["message"].ToString();
		if (str_code == "200" && str_message == "success")
		{
			JsonData temp = data["serviceInfo"];
			ReportCardInfo info = JsonMapper.ToObject<ReportCardInfo>(temp.ToJson());

			string name = Singleton<GameManager>.Instance.userInfo.name + "的成绩单";
			Singleton<GameManager>.Instance.SetTextName(text_name, name);
			text_joinTime.text = Singleton<GameManager>.Instance.userInfo.name + "同学，欢迎你加入律动达人";
			text_firstSong.text = "在律动的世界里让你玩转音乐节奏！";

			text_confirmNum.text = info.advanceCount.ToString();
			text_practiceNum.text = info.practiceCount.ToString();
			text_timeNum.text = info.studyTime.ToString();
			text_songNum.text = info.studySongCount.ToString();
			text_pkNum.text = info.pkCount.ToString();
			text_fullSongNum.text = info.fullMarkSong.ToString();
			text_invateNum.text = info.invateCount.ToString();
			text_integralNum.text = info.integral.ToString();
			text_world.text = info.countryRank.ToString();
			text_worldNum.text = info.countryPercent;
			text_confirm.text = info.advanceRank.ToString();
			text_confirm_num.text = info.advancePercent;
			text_pk.text = info.pkRank.ToString();
			text_pk_num.text =  info.pkPercent;
			qrCode.GetComponent<Image>().sprite = Singleton<GameManager>.Instance.CreatQrSprite(info.shareUrl);
		}
	}
}
