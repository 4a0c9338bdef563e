/*
 * Lists the students of one class and lets the teacher dismiss that class. InitData arrives
 * through MsgDispatcher with a class id as its first parameter. It clears the grid, then draws
 * rows from the per-class cache or asks the server for the list; the server's reply is cached
 * under that id and each student becomes a row through CreatPrefab. The dismiss button shows a
 * confirmation panel. Confirming sends the dismiss request; on success the window closes and a
 * "ReFreesh" event goes to whichever window GameManager.ChooseWindowName names.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class StudentWindow : BaseUIWindow
{
    private Transform grid;
    private Transform bar;
    private GameObject btn_close;
    private GameObject btn_dismiss;
    private GameObject btn_ok;
    private GameObject btn_cancel;
    private GameObject tips;
    /// <summary>
    /// Student lists keyed by class id, added only from successful non-empty replies and not
    /// cleared anywhere in this class, so each class is normally fetched once per window lifetime.
    /// </summary>
    private Dictionary<string, List<TeaStudentInfo>> classStu;
    /// <summary>
    /// Class currently shown; set by InitData and read by the dismiss request and the stale-reply
    /// check.
    /// </summary>
    private string classId;

    private void Awake()
    {
        CurrentUIType.uiWindowType = UIWindowType.Fixed;
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
        MsgDispatcher.RegisterEvent(this, WindowName.StudentWindow, "InitData", InitData);
        classStu = new Dictionary<string, List<TeaStudentInfo>>();
        grid = transform.Find("Window/grid");
        bar = transform.Find("Window/bar");
        btn_close = transform.Find("close").gameObject;
        btn_dismiss = transform.Find("btn_dismiss").gameObject;
        tips = transform.Find("tip").gameObject;
        btn_ok = transform.Find("tip/btn_ok").gameObject;
        btn_cancel = transform.Find("tip/btn_close").gameObject;
        EventTriggerListener.Get(btn_close).onClick = go =>
        {
            CloseUIWindow();
        };
        EventTriggerListener.Get(btn_dismiss).onClick = go =>
        {
            tips.Show();
        };
        EventTriggerListener.Get(btn_ok).onClick = go =>
        {
            MidaFenGameNet.GetInstance(null).DimissClassRoom(classId, DissClassServer);
        };
        EventTriggerListener.Get(btn_cancel).onClick = go =>
        {
            tips.Hide();
        };
    }
    public void InitData(params object[] param)
    {
        for (int i = 0; i < grid.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount does not shrink during
            // the loop and indexing reaches every old row.
            Destroy(grid.GetChild(i).gameObject);
        }
        tips.Hide();
        bar.GetComponent<Scrollbar>().value = 1;
        // The caller must pass at least one parameter; its string form is the cache key, e.g. the
        // classId that TeaHomeworkWindow sends.
        classId = param[0].ToString();
        if (classStu.ContainsKey(classId))
        {
            List<TeaStudentInfo> list = classStu[classId];
            for (int i = 0; i < list.Count; i++)
            {
                CreatPrefab(list[i], grid);
            }
        }
        else
        {
            // InitData can run again for another class before this reply returns, which changes
            // classId; the copy keeps the id this request was made for.
            string requestId = classId;
            MidaFenGameNet.GetInstance(null).GetClassStudentInfo(classId, d =>
            {
                // A reply for a class that is no longer shown is dropped.
                if (requestId == classId)
                {
                    StudentInfoServer(d);
                }
            });
        }
    }
    private void StudentInfoServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        // Both the code and the message must match; any other reply is ignored and the grid stays
        // empty.
        if (code == "200" && message == "success")
        {
            JsonData info = data["serviceInfo"];
            // An empty reply is not cached, so a class with no students is requested again on
            // every InitData.
            if (info.Count > 0)
            {
                List<TeaStudentInfo> list = JsonMapper.ToObject<List<TeaStudentInfo>>(info.ToJson());
                classStu.Add(classId, list);
                for (int i = 0; i < list.Count; i++)
                {
                    CreatPrefab(list[i], grid);
                }
            }
        }
    }

    private void DissClassServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            tips.Hide();
            CloseUIWindow();
            // The target is whatever window last recorded itself in ChooseWindowName;
            // TeaHomeworkWindow records itself in OnEnable and reloads its class list on this
            // event.
            MsgDispatcher.SendEvent(this, Singleton<GameManager>.Instance.ChooseWindowName, "ReFreesh");
        }
    }
    private void CreatPrefab(TeaStudentInfo tempInfo, Transform par)
    {
        GameObject go = Resources.Load("PrefabData/studentInfoEle") as GameObject;
        GameObject temp = Instantiate(go, par);
        temp.name = tempInfo.token;
        temp.transform.Find("name").GetComponent<Text>().text = tempInfo.name;
        // The head sprite is loaded by number from Resources; the path is built from headNumber.
        temp.transform.Find("head").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Head/" + tempInfo.headNumber);
        temp.transform.Find("account").GetComponent<Text>().text = Singleton<GameManager>.Instance.HideSomeString(tempInfo.account);
        // A state of 2 shows the row's delete marker; any other value hides it, since the prefab
        // may show either by default.
        if (tempInfo.state == 2)
        {
            temp.transform.Find("delete").gameObject.Show();
        }
        else
        {
            temp.transform.Find("delete").gameObject.Hide();
        }
    }
}
