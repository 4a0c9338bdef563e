/*
 * Shows paged practice records for one student's homework. InitData expects a boxed int homework
 * id and the student's token. It resets paging and requests page 1; ending a drag with the
 * scrollbar at 0 loads the next page, using the same captured-page check as the other lists. Each
 * row shows the song, practice time, speed, score and miss count, plus a completion icon. Its
 * correct button either shows a tip or opens ErrorCorrectionWindow with the record's ids.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TeaHomeworkDetailWindow : BaseUIWindow
{
    private Transform window;
    private Transform grid;
    private Transform bar;
    private GameObject btn_back;
    private GameObject noWindow;
    private int currentPage;
    private int sumPage;
    /// <summary>
    /// Together with token, this selects whose records are fetched; both are reused for every later
    /// page request.
    /// </summary>
    private int homeworkId;
    private string token;

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        MsgDispatcher.RegisterEvent(this, WindowName.TeaHomeworkDetailWindow, "InitData", InitData);
        currentPage = 1;
        sumPage = 0;
        window = transform.Find("Window");
        grid = transform.Find("Window/grid");
        bar = transform.Find("Window/bar");
        btn_back = transform.Find("Btn_Back").gameObject;
        noWindow = transform.Find("noWindow").gameObject;
        EventTriggerListener.Get(btn_back).onClick = go =>
        {
            // Returning does not resend InitData, so TeaStudentCheckWindow keeps the rows it
            // already shows.
            OpenUIWindow(WindowName.TeaStudentCheckWindow.ToString());
        };
        EventTriggerListener.Get(window.gameObject).my_DragEnd = go =>
         {
             // Paging works as in TeaCheckWindow: no request until a non-empty reply sets sumPage,
             // and none after currentPage passes it.
             if (bar.GetComponent<Scrollbar>().value == 0 && currentPage <= sumPage)
             {
                 int requestPage = currentPage;
                 // The captured page drops a reply whose page was already loaded by an earlier
                 // reply.
                 MidaFenGameNet.GetInstance(null).TeaCheckHomeworkDetail(requestPage, token, homeworkId, data => { if (requestPage == currentPage) InfoServer(data); });
             }
         };
    }
    public void InitData(params object[] param)
    {
        for (int i = 0; i < grid.childCount; i++)
        {
            Destroy(grid.GetChild(i).gameObject);
        }
        currentPage = 1;
        sumPage = 0;
        bar.GetComponent<Scrollbar>().value = 1;
        // This is an unboxing cast, so the sender must box an int; a boxed value of any other type
        // throws.
        homeworkId = (int)param[0];
        // The second parameter is the student token, sent by TeaStudentCheckWindow after the
        // homework id.
        token = param[1].ToString();
        int requestPage = currentPage;
        MidaFenGameNet.GetInstance(null).TeaCheckHomeworkDetail(requestPage, token, homeworkId, data => { if (requestPage == currentPage) InfoServer(data); });
    }
    private void InfoServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            JsonData info = data["serviceInfo"];
            if (info.Count > 0)
            {
                noWindow.Hide();
                List<PracticeDetailnfo> list = JsonMapper.ToObject<List<PracticeDetailnfo>>(info.ToJson());
                // Throws if sumPage is missing or not numeric, after noWindow was already hidden.
                sumPage = int.Parse(data["sumPage"].ToString());
                for (int i = 0; i < list.Count; i++)
                {
                    CreatPrefab(list[i], grid);
                }
                currentPage++;
            }
            else
            {
                // Only an empty first page shows the empty-state panel; an empty later page
                // changes nothing.
                if (currentPage == 1)
                {
                    noWindow.Show();
                }
            }
        }
    }

    private void CreatPrefab(PracticeDetailnfo tempInfo, Transform par)
    {
        GameObject go = Resources.Load("PrefabData/homeworkDetailData") as GameObject;
        GameObject temp = Instantiate(go, par);
        temp.name = tempInfo.songName;
        temp.transform.Find("name").GetComponent<Text>().text = tempInfo.studentName;
        temp.transform.Find("songName").GetComponent<Text>().text = tempInfo.songName;
        temp.transform.Find("time").GetComponent<Text>().text = tempInfo.praticeTime;
        temp.transform.Find("speed").GetComponent<Text>().text = tempInfo.speed.ToString();
        temp.transform.Find("score").GetComponent<Text>().text = tempInfo.score.ToString();
        temp.transform.Find("miss").GetComponent<Text>().text = tempInfo.miss.ToString();

        Image isComplete = temp.transform.Find("isComplete").GetComponent<Image>();
        // An isComplete of 1 shows the yes icon and any other value the no icon. SetNativeSize
        // then resizes the image to whichever sprite was chosen.
        switch (tempInfo.isComplete)
        {
            case 1:
                isComplete.sprite = Resources.Load<Sprite>("Image/Homework/yyes");
                break;
            default:
                isComplete.sprite = Resources.Load<Sprite>("Image/Homework/xno");
                break;
        }
        isComplete.SetNativeSize();
        GameObject correct = temp.transform.Find("correct").gameObject;
        // A recordId of 0 tints the button with MacroPara.ButtonColor and makes it only show the
        // correct tip. Any other id turns the button white and opens error correction.
        if (tempInfo.recordId == 0)
        {
            correct.GetComponent<Image>().color = MacroPara.ButtonColor;
            EventTriggerListener.Get(correct).onUp = sender =>
            {
                CommonInterface.GetInstance(null).DisplayTips(TipName.correctTip);
            };
        }
        else
        {
            correct.GetComponent<Image>().color = Color.white;
            int tempRecordId = tempInfo.recordId;
            int tempSongId = tempInfo.songId;
            int tempSpeed = tempInfo.speed;
            EventTriggerListener.Get(correct).onUp = sender =>
             {
                 OpenUIWindow(WindowName.ErrorCorrectionWindow.ToString());
                 // GetObjectAry puts 2 first, then the record id, song id and speed, in the order
                 // ErrorCorrectionWindow's InitData receives them.
                 MsgDispatcher.SendEvent(this, WindowName.ErrorCorrectionWindow, "InitData", SystemTool.GetObjectAry(2, tempRecordId, tempSongId, tempSpeed));
             };
        }
    }
}
