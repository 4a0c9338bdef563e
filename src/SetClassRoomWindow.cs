/*
 * Pairs each student of a class, and the logged-in teacher, with an input device. InitData clears
 * the shared device maps and requests the class roster. StudentInfoServer then rebuilds the grid
 * and GameManager's rank and drum collections for every student plus the teacher. Clicking the
 * teacher tile or a student tile opens a pop-up, stores that user in tempUser and calls
 * GetWindowsDevice.OpenDevice; SetSignal receives a device handle from outside, and Save writes
 * the captured device into classDeviceDic and tempDeviceInfo. Retry and DeviceExption undo
 * pairings and hide the user's "on" marker, and Next warns when fewer devices than ranked users
 * are paired.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using LitJson;

public class SetClassRoomWindow : BaseUIWindow
{
    private Transform grid;
    private GameObject btn_back, btn_cancel, btn_next, btn_teacher, btn_popSave, btn_popClose, btn_popRetry, btn_tipOk, btn_tipClose;
    private GameObject popWindow, popWindowOn, tips, teacherOn, object_toastTip;
    private Text text_name, text_popName, text_tips;
    private Image image_head, image_popHead;
    /// <summary>
    /// Holds the roster from the last successful reply, including entries of every state, although
    /// only state 1 entries get tiles.
    /// </summary>
    private List<TeaStudentInfo> classStu;
    private string classId;
    /// <summary>
    /// The user the pop-up is pairing: a copy of a roster entry, or an entry built from userInfo
    /// for the teacher.
    /// </summary>
    private TeaStudentInfo tempUser;

    /// <summary>
    /// The device handle captured by SetSignal for the pending pairing, kept together with its
    /// string form in tempDeviceId.
    /// </summary>
    private System.IntPtr tempDevice;
    /// <summary>
    /// The literal string "null" marks that no device is pending; every check compares against this
    /// string, not against a real null.
    /// </summary>
    private string tempDeviceId = "null";


    private void Awake()
    {
        CurrentUIType.uiWindowType = UIWindowType.Normal;
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        // Lets another window send the class id through the "InitData" event.
        MsgDispatcher.RegisterEvent(this, WindowName.SetClassRoomWindow, "InitData", (System.Action<object[]>)InitData);

        grid = transform.Find("grid");

        btn_back = transform.Find("Btn_Back").gameObject;
        btn_cancel = transform.Find("btn_cancel").gameObject;
        btn_next = transform.Find("btn_next").gameObject;
        btn_teacher = transform.Find("teacher").gameObject;
        teacherOn = transform.Find("teacher/on").gameObject;

        popWindow = transform.Find("popWindow").gameObject;
        popWindowOn = transform.Find("popWindow/bg1/on").gameObject;
        btn_popSave = transform.Find("popWindow/btn_save").gameObject;
        btn_popClose = transform.Find("popWindow/btn_close").gameObject;
        btn_popRetry = transform.Find("popWindow/btn_retry").gameObject;

        tips = transform.Find("tip").gameObject;
        btn_tipClose = transform.Find("tip/btn_close").gameObject;
        btn_tipOk = transform.Find("tip/btn_ok").gameObject;
        text_name = transform.Find("teacher/name").GetComponent<Text>();
        image_head = transform.Find("teacher/head").GetComponent<Image>();
        text_popName = transform.Find("popWindow/bg1/name").GetComponent<Text>();
        image_popHead = transform.Find("popWindow/bg1/head").GetComponent<Image>();
        text_tips = transform.Find("popWindow/tips").GetComponent<Text>();
        object_toastTip = transform.Find("Toast").gameObject;
        EventTriggerListener.Get(btn_back).onClick = delegate (GameObject go)
        {
            // bool_class is set true by InitData and cleared here when going back.
            GameManager.Instance.bool_class = false;
            OpenUIWindow(WindowName.LocalClassRoomWindow.ToString());
        };
        EventTriggerListener.Get(btn_cancel).onClick = delegate (GameObject go)
        {
            // Cancel returns to LocalClassRoomWindow only if that window was recorded as the
            // previous one; otherwise it goes on to ClassMenuWindow.
            if (GameManager.Instance.ChooseWindowName == WindowName.LocalClassRoomWindow)
            {
                GameManager.Instance.bool_class = false;
                OpenUIWindow(WindowName.LocalClassRoomWindow.ToString());
            }
            else
            {
                OpenUIWindow(WindowName.ClassMenuWindow.ToString());
            }
        };
        EventTriggerListener.Get(btn_next).onClick = delegate (GameObject go)
        {
            // classRankDic holds every roster student plus the teacher, so a roster of 5 needs 6
            // paired devices. With only 4 paired, the tip appears, and its OK button still
            // continues to ClassMenuWindow.
            if(GameManager.Instance.classDeviceDic.Count < GameManager.Instance.classRankDic.Count)
            {
                tips.Show();
            }
            else
            {
                OpenUIWindow(WindowName.ClassMenuWindow.ToString());
            }
        };
        EventTriggerListener.Get(btn_teacher).onClick = delegate (GameObject go)
        {
            popWindow.Show();
            // bool_classSetMoudle is set while the pop-up is open and cleared by its close and
            // save buttons.
            GameManager.Instance.bool_classSetMoudle = true;
            GetWindowsDevice.OpenDevice();
            // The teacher's entry is built fresh from userInfo with state 1, in the same shape as
            // a roster entry.
            tempUser = new TeaStudentInfo();
            tempUser.account = GameManager.Instance.userInfo.userAccount;
            tempUser.headNumber = GameManager.Instance.userInfo.headNumber;
            tempUser.name = GameManager.Instance.userInfo.name;
            tempUser.state = 1;
            tempUser.token = GameManager.Instance.userInfo.token;
            tempUser.totalIntegral = GameManager.Instance.userInfo.totalIntegral;
            // Clears any pending device, so a signal captured for an earlier user cannot be saved
            // to this one.
            tempDeviceId = "null";
            // tempDeviceInfo is keyed by token. An entry there means this user is already paired,
            // so the pop-up opens in the recorded state.
            if (GameManager.Instance.tempDeviceInfo.ContainsKey(GameManager.Instance.userInfo.token))
            {
                popWindowOn.Show();
                text_tips.text = "信号已录入";
            }
            else
            {
                popWindowOn.Hide();
                text_tips.text = "信号检测中...";
            }
            image_popHead.sprite = Resources.Load<Sprite>("Image/Head/" + GameManager.Instance.userInfo.headNumber);
            text_popName.text = GameManager.Instance.userInfo.name;
        };
        EventTriggerListener.Get(btn_popClose).onClick = delegate (GameObject go)
        {
            GameManager.Instance.bool_classSetMoudle = false;
            popWindow.Hide();
        };
        EventTriggerListener.Get(btn_popSave).onClick = delegate (GameObject go)
        {
            GameManager.Instance.bool_classSetMoudle = false;
            // Save writes a pairing only when the recorded marker is on; otherwise it just closes
            // the pop-up.
            if (popWindowOn.activeSelf)
            {
                // If the marker is on only because of an earlier pairing, tempDeviceId is still
                // "null" and nothing new is written, but the tile marker is still shown.
                if (tempDeviceId != "null")
                {

                    // A device that is already a key is not reassigned. This also keeps
                    // Dictionary.Add from throwing on a duplicate key.
                    if (!GameManager.Instance.classDeviceDic.ContainsKey(tempDeviceId))
                    {
                        GameManager.Instance.classDeviceDic.Add(tempDeviceId, tempUser);
                        // tempDeviceInfo maps a token to its raw handle; an existing entry for
                        // this user is overwritten.
                        if (GameManager.Instance.tempDeviceInfo.ContainsKey(tempUser.token))
                        {
                            GameManager.Instance.tempDeviceInfo[tempUser.token] = tempDevice;
                        }
                        else
                        {
                            GameManager.Instance.tempDeviceInfo.Add(tempUser.token, tempDevice);
                        }

                    }

                    tempDeviceId = "null";
                }


                // The teacher has a separate marker. Student tiles are found as grid children
                // named by token, as set in CreatPrefab.
                if (tempUser.token == GameManager.Instance.userInfo.token)
                {
                    teacherOn.Show();
                }
                else
                {
                    grid.Find(tempUser.token + "/on").gameObject.Show();
                }
            }
            popWindow.Hide();
        };
        EventTriggerListener.Get(btn_popRetry).onClick = delegate (GameObject go)
        {
            // Retry removes the user's pairing from both maps. The handle is found by token, and
            // its ToString form is the classDeviceDic key, the same form that SetSignal and Save
            // use.
            if (GameManager.Instance.tempDeviceInfo.ContainsKey(tempUser.token))
            {
                string tempDeviceid = GameManager.Instance.tempDeviceInfo[tempUser.token].ToString();
                GameManager.Instance.tempDeviceInfo.Remove(tempUser.token);

                if (GameManager.Instance.classDeviceDic.ContainsKey(tempDeviceid))
                {
                    GameManager.Instance.classDeviceDic.Remove(tempDeviceid);
                }
            }

            if (tempUser.token == GameManager.Instance.userInfo.token)
            {
                teacherOn.Hide();
            }
            else
            {
                grid.Find(tempUser.token + "/on").gameObject.Hide();
            }
            
            // Puts the pop-up back into the detecting state, so the next SetSignal can capture a
            // device.
            popWindowOn.Hide();
            text_tips.text = "信号检测中...";
        };
        EventTriggerListener.Get(btn_tipOk).onClick = delegate (GameObject go)
        {
            // OK continues to the class menu even though some users are still unpaired.
            tips.Hide();
            OpenUIWindow(WindowName.ClassMenuWindow.ToString());
        };
        EventTriggerListener.Get(btn_tipClose).onClick = delegate (GameObject go)
        {
            tips.Hide();
        };
    }
    private void InitData(object[] param)
    {
        // Both maps are cleared so pairings from an earlier class do not carry over.
        GameManager.Instance.tempDeviceInfo.Clear();
        GameManager.Instance.classDeviceDic.Clear();

        text_tips.text = "信号检测中...";

        tips.Hide();
        popWindow.Hide();
        teacherOn.Hide();
        UnityMidi.MidiPlayer.GetInstance();
        GameManager.Instance.bool_classSetMoudle = false;
        GameManager.Instance.bool_class = true;

        image_head.sprite = Resources.Load<Sprite>("Image/Head/" + GameManager.Instance.userInfo.headNumber);
        text_name.text = GameManager.Instance.userInfo.name;

        // Destroy is deferred to the end of the frame, so childCount does not shrink during this
        // loop and indexing by i reaches every child.
        for (int i = 0; i < grid.childCount; i++)
        {
            Destroy(grid.GetChild(i).gameObject);
        }
        // At least one parameter is expected; its string form is used as the class id.
        classId = param[0].ToString();
        MidaFenGameNet.GetInstance(null).GetClassStudentInfo(classId, StudentInfoServer);
    }
    private void StudentInfoServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        // A failed or empty reply returns early and leaves the previous shared collections
        // untouched.
        if (code == "200" && message == "success")
        {
            JsonData temparray = data["serviceInfo"];
            if (temparray.Count > 0)
            {
                // These four collections are cleared together and refilled in step.
                // drumInfoListAll gets one list per student in roster order, and drumShowInfoDic
                // and classRankDic are keyed by token.
                GameManager.Instance.drumInfoListAll.Clear();
                GameManager.Instance.drumShowInfoDic.Clear();

                GameManager.Instance.classRankDic.Clear();
                GameManager.Instance.classRankList.Clear();

                classStu = JsonMapper.ToObject<List<TeaStudentInfo>>(temparray.ToJson());
                for (int i = 0; i < classStu.Count; i++)
                {
                    // Only state 1 students get a tile, but every roster entry goes into the rank
                    // and drum collections.
                    CreatPrefab(classStu[i], grid);

                    List<ClassMidiGameObject> firstTemp = new List<ClassMidiGameObject>();
                    List<ClassMidiGameObject> threeTemp = new List<ClassMidiGameObject>();

                    GameManager.Instance.drumInfoListAll.Add(firstTemp);

                    GameManager.Instance.drumShowInfoDic.Add(classStu[i].token, threeTemp);

                    ClassRankInfo info = new ClassRankInfo();
                    info.token = classStu[i].token;
                    info.name = classStu[i].name;
                    info.headNumber = classStu[i].headNumber;
                    info.totalIntegral = classStu[i].totalIntegral;

                    // Dictionary.Add throws on a repeated token, including the teacher's token
                    // when it is added after the loop.
                    GameManager.Instance.classRankDic.Add(classStu[i].token, info);
                    GameManager.Instance.classRankList.Add(info);
                }

                // The teacher is added after the students: into drumShowInfoDic and the rank
                // collections, but not into drumInfoListAll. For example, 3 students give
                // drumInfoListAll 3 entries and classRankList 4.
                List<ClassMidiGameObject> threeTemp1 = new List<ClassMidiGameObject>();
                GameManager.Instance.drumShowInfoDic.Add(GameManager.Instance.userInfo.token, threeTemp1);

                ClassRankInfo info1 = new ClassRankInfo();
                info1.token = GameManager.Instance.userInfo.token;
                info1.name = GameManager.Instance.userInfo.name;
                info1.headNumber = GameManager.Instance.userInfo.headNumber;
                info1.totalIntegral = GameManager.Instance.userInfo.totalIntegral;

                GameManager.Instance.classRankDic.Add(GameManager.Instance.userInfo.token, info1);
                GameManager.Instance.classRankList.Add(info1);
            }
        }
    }

    public void SetSignal(System.IntPtr param)
    {
        // Signals are ignored unless the pop-up is open.
        if (popWindow.activeSelf)
        {
            if (!GameManager.Instance.classDeviceDic.ContainsKey(param.ToString()))
            {
                // Only the first free device is captured while the marker is off. Later signals
                // only refresh the text, so they cannot replace the pending device.
                if (!popWindowOn.activeSelf)
                {
                    tempDevice = param;
                    tempDeviceId = param.ToString();
                }

                popWindowOn.Show();
                text_tips.text = "信号已录入";
            }
            else
            {
                // A device already paired to the same user is ignored. A device paired to someone
                // else shows a toast with that user's name.
                if (tempUser.token != GameManager.Instance.classDeviceDic[param.ToString()].token)
                {
                    ToastTipFunction("该设备已被 '" + GameManager.Instance.classDeviceDic[param.ToString()].name + "' 使用", null);
                }
            }
        }
    }

    /// <summary>
    /// For each device id that is currently paired, removes the pairing from both maps and hides
    /// that user's marker. Ids that are not keys are skipped. The affected names are joined with no
    /// separator, for example 'A''B', into one tip.
    /// </summary>
    public void DeviceExption(List<string> param)
    {
        string str = string.Empty;
        for (int i = 0; i < param.Count; i++)
        {
            if (GameManager.Instance.classDeviceDic.ContainsKey(param[i]))
            {
                string tempToken = GameManager.Instance.classDeviceDic[param[i]].token;
                str += "'" + GameManager.Instance.classDeviceDic[param[i]].name + "'";
                Debug.LogError(GameManager.Instance.classDeviceDic[param[i]].name);
                if (GameManager.Instance.tempDeviceInfo.ContainsKey(tempToken))
                {
                    GameManager.Instance.tempDeviceInfo.Remove(tempToken);
                }
                GameManager.Instance.classDeviceDic.Remove(param[i]);
                if (tempToken == GameManager.Instance.userInfo.token)
                {
                    teacherOn.Hide();
                }
                else
                {
                    grid.Find(tempToken + "/on").gameObject.Hide();
                }
            }
        }
        if (str != string.Empty)
        {
            str += " 用户连接设备异常！";
            CommonInterface.GetInstance(null).DisplayTips(TipName.midiDeviceExp, str);
        }
    }
    private void CreatPrefab(TeaStudentInfo tempInfo, Transform par)
    {
        // Only state 1 entries get a tile. The tile is named by token so that other handlers can
        // find its "on" child.
        if (tempInfo.state == 1)
        {
            GameObject student = Resources.Load("PrefabData/classStudent") as GameObject;
            GameObject StudentPrefab = Instantiate(student, par);
            StudentPrefab.name = tempInfo.token;
            StudentPrefab.transform.Find("name").GetComponent<Text>().text = tempInfo.name;
            StudentPrefab.transform.Find("head").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Head/" + tempInfo.headNumber);
            EventTriggerListener.Get(StudentPrefab).onClick = delegate (GameObject go)
            {
                popWindow.Show();
                // Same sequence as the teacher button: clear the pending device, show the recorded
                // or detecting state, then open the device.
                tempDeviceId = "null";
                if (GameManager.Instance.tempDeviceInfo.ContainsKey(tempInfo.token))
                {
                    popWindowOn.Show();
                    text_tips.text = "信号已录入";
                }
                else
                {
                    popWindowOn.Hide();
                    text_tips.text = "信号检测中...";
                }
                GameManager.Instance.bool_classSetMoudle = true;
                GetWindowsDevice.OpenDevice();
                image_popHead.sprite = Resources.Load<Sprite>("Image/Head/" + tempInfo.headNumber);
                text_popName.text = tempInfo.name;
                // tempUser is a copy made by CopySelf, not the roster entry itself.
                tempUser = tempInfo.CopySelf();
            };
        }

    }

    /// <summary>
    /// Shows info in the toast for 2.5 seconds, then clears it and runs action if one is given.
    /// </summary>
    public void ToastTipFunction(string info, System.Action action = null)
    {
        StartCoroutine(ShowTip(info, action));
    }
    IEnumerator ShowTip(string info, System.Action action = null)
    {
        object_toastTip.Show();
        object_toastTip.transform.Find("Text").GetComponent<Text>().text = info;
        // WaitForSeconds counts scaled time, so a lowered Time.timeScale keeps the toast up
        // longer.
        yield return new WaitForSeconds(2.5f);
        object_toastTip.Hide();
        object_toastTip.transform.Find("Text").GetComponent<Text>().text = string.Empty;
        if (action != null)
        {
            action();
        }
    }
}
