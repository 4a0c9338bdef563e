/*
 * Main PK menu: it plays the PK music, clears any song chosen earlier, records itself as the
 * window last opened, and asks the server for the player's win and total counts. Its buttons lead
 * to the one-on-one screen and the record list, open or close the rules page, and go back to the
 * previous menu with the common music.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

using LitJson;
public class PKWindow : BaseUIWindow
{
    private Text text_successCount;
    private Text text_totalCount;
    private GameObject btn_One;
    private GameObject btn_More;
    private GameObject btn_back;
    private GameObject btn_Rank;
    private GameObject btn_record;
    private GameObject btn_iknow;
    private GameObject btn_ruler;
    private GameObject page_success;
    private GameObject page_ruler;
    private TopUpInfo tempInfo;

    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;

        text_successCount = transform.Find("Text/successCount").GetComponent<Text>();
        text_totalCount = transform.Find("Text/totalCount").GetComponent<Text>();

        btn_More = transform.Find("Btn/more").gameObject;
        btn_One = transform.Find("Btn/1V1").gameObject;
        btn_back = transform.Find("Btn_Back").gameObject;
        btn_Rank = transform.Find("Btn/rank").gameObject;
        btn_record = transform.Find("Btn/record").gameObject;
        btn_ruler = transform.Find("Btn/ruler").gameObject;

        page_ruler= transform.Find("rulerPage").gameObject;
        btn_iknow = transform.Find("rulerPage/confirm").gameObject;


        EventTriggerListener.Get(btn_back).onClick = (go) =>
        {
            // The common music is restarted before leaving, because OnEnable switched to the PK
            // music.
            AudioManager.GetInstance().PlayBGM("Audio/common/BGM");
            OpenUIWindow(WindowName.ShowPartWindow.ToString());
        };

        EventTriggerListener.Get(btn_One).onClick = (go) =>
        {
            OpenUIWindow(WindowName.PKNormalWindow.ToString());
        };
        EventTriggerListener.Get(btn_record).onClick = (go) =>
        {
            OpenUIWindow(WindowName.PKRecordWindow.ToString());
        };

        EventTriggerListener.Get(btn_ruler).onClick = (go) =>
        {
            page_ruler.Show();
        };

        EventTriggerListener.Get(btn_iknow).onClick = (go) =>
         {
             page_ruler.Hide();
         };
    }

    void OnEnable()
    {
        // The PK music is started only when it is not already the current clip, so it does not
        // restart on every return.
        if (AudioManager.GetInstance().audio_BGM.clip != Resources.Load<AudioClip>("Audio/common/PKBGM"))
        {
            AudioManager.GetInstance().PlayBGM("Audio/common/PKBGM");
        }
        page_ruler.Hide();
        // This value makes PKNormalWindow reset its page when it opens next; pkSongInfo is reset
        // here too.
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.PKWindow;
        Singleton<GameManager>.Instance.pkSongInfo.Init();
        MidaFenGameNet.GetInstance().GetUserPKInfo(InfoServer);
    }

    /// <summary>
    /// Fills in the success and total counts, but only for a success reply.
    /// </summary>
    private void InfoServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success")
        {
            var info = data["serviceInfo"];

            text_successCount.text = info["successCountNormal"].ToString();
            text_totalCount.text = info["totalCountNormal"].ToString();
        }
    }
}
