/*
 * Order detail window that, once given a homework id and token through InitData, requests page 1
 * of that detail and checks the reply.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using DG.Tweening;

public class OrderformDetailWindow : BaseUIWindow
{
    private GameObject btn_back;
    private int homeworkId;
    private string token;

    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        //获取数据
        MsgDispatcher.RegisterEvent(this, WindowName.TeaHomeworkDetailWindow, "InitData", InitData);
        btn_back = transform.Find("Btn_Back").gameObject;
        EventTriggerListener.Get(btn_back).onClick = go =>
        {
            OpenUIWindow(WindowName.OrderformWindow.ToString());
        };
    }

    /// <summary>
    /// param[0] must hold a boxed int and param[1] any object; another type at param[0] throws
    /// InvalidCastException when unboxed.
    /// </summary>
    public void InitData(object[] param)
    {
        homeworkId = (int)param[0];
        token = param[1].ToString();
        MidaFenGameNet.GetInstance().TeaCheckHomeworkDetail(1, token, homeworkId, InfoServer);
    }

    void InfoServer(JsonData data)
    {
        string codeValue = data["code"].ToString();
        string messageValue = data["message"].ToString();
        // Only a reply with code 200 and message success reaches the practiceInfo read.
        if (codeValue == "200" && messageValue == "success")
        {
            JsonData infoData = data["practiceInfo"];
            if (infoData.Count > 0)
            {
                
            }
        }
    }
}
