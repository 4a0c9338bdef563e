/*
 * Shows the requirements of the current level-mode stage, fetched from the server. Each enable
 * sends the LevelCondition request with ConditionServer as its callback. A success reply without
 * gameInfo reveals the GameEnd panel; otherwise the reply is parsed into LevelModeInfo, stored on
 * GameManager and copied into the labels. Disabling or resetting clears the labels, so a reopened
 * window stays blank until the next reply arrives.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelConditionWindow : BaseUIWindow
{

	Text Num, SongName, Condition, Prize_Text;
	GameObject Start, GameEnd, Back;
	GameManager game;
    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther; 
        game = Singleton<GameManager>.Instance;
        Init();
        // On 1080-ratio screens the back button is moved by the offset that WindowManager keeps
        // for that ratio.
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            Back.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
        }
    }

    void OnEnable()
    {
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.LevelConditionWindow;
  
        // This runs on every enable, so the stage data is requested again each time the window is
        // shown.
        MidaFenGameNet.GetInstance(null).LevelCondition(ConditionServer);
    }

    void Init()
    {
        Num = transform.Find("bg/Num").GetComponent<Text>();
        SongName = transform.Find("bg/SongName").GetComponent<Text>();
        Condition = transform.Find("bg/Condition").GetComponent<Text>();
        Prize_Text = transform.Find("bg/Prize/Prize_Text").GetComponent<Text>();
        Start = transform.Find("bg/start").gameObject;
        GameEnd = transform.Find("GameEnd").gameObject;
        Back = transform.Find("back").gameObject;
        RegisterEventClick(Back, delegate (GameObject go)
        {
            OpenUIWindow(WindowName.LevelModeWindow.ToString());

        }, false);
        RegisterEventClick(Start, delegate (GameObject go)
        {
            // Start only sends the request; the reply goes to CommonInterface's StartLevelMode,
            // not back to this window.
            MidaFenGameNet.GetInstance(null).StartLevelMode(CommonInterface.GetInstance().StartLevelMode);
        }, false);
    }

    void SetSomthing()
    {
        Num.text = game.levelModeInfo.num.ToString();
        game.SetTextName(SongName, game.levelModeInfo.name);
        Condition.text = game.levelModeInfo.condition;
        Prize_Text.text = game.levelModeInfo.prompt;
        Prize_Text.gameObject.Show();
    }

    void ConditionServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        // Both fields must match. Any other reply leaves the window as Exit left it, with empty
        // labels.
        if (code == "200" && message == "success")// 判断是否修改成功
        {
            if (!((IDictionary)data).Contains("gameInfo"))
            {
                // In this case the labels stay empty and only the GameEnd panel is visible.
                GameEnd.Show();
            }
            else
            {
                GameEnd.Hide();
                JsonData temp = data["gameInfo"];
                // Re-serialises the node so LitJson maps it onto LevelModeInfo, and stores it on
                // GameManager for other screens to use.
                Singleton<GameManager>.Instance.levelModeInfo = JsonMapper.ToObject<LevelModeInfo>(temp.ToJson());
                // This must come after the assignment above, because it reads levelModeInfo back
                // from GameManager.
                SetSomthing();
            }

        }
    }

    void Exit()
    {
        GameEnd.Hide();
        // Clearing here keeps old values from showing while the next request is still pending.
        Prize_Text.text = Condition.text = SongName.text = Num.text = string.Empty;
        Prize_Text.gameObject.Hide();
    }

    private void OnDisable()
    {
        Exit();
    }

    public override void ResetWindow()
    {
        Exit();
    }
}
