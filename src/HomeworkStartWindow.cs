/*
 * Popup that shows one homework song picked in HomeWorkSongWindow and lets the player adjust its
 * speed before starting. OnEnable reads GameManager.praticeSong, fills the labels and copies the
 * song's speed into GameManager.speed, which the add and less buttons then change within 30 to
 * 300. Sure sends the save request for the current homework id. Cancel either just closes the
 * popup or, when bool_refreshHomework is set, closes every window and reopens the song list. A
 * ShowTips event raised through MsgDispatcher shows a tip for two seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HomeworkStartWindow : BaseUIWindow
{
    private Text text_songName, text_condition, text_studyMode, text_speed, text_speedContent;
    private GameObject btn_add, btn_less, btn_sure, btn_cancle, shadow, speedInfo, tip;
    private static EventTriggerListener.VoidDelegate ng;
    public HomeworkStartWindow()
    {

    }

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
        CurrentUIType.uiWindowType = UIWindowType.PopUp;
        // Other code raises the ShowTips event for this window through MsgDispatcher; the handler
        // only starts the tip coroutine.
        MsgDispatcher.RegisterEvent(this, WindowName.HomeworkStartWindow, "ShowTips", ShowTips);
        text_songName = transform.Find("Info/songName").GetComponent<Text>();
        text_condition = transform.Find("Info/confition").GetComponent<Text>();
        text_studyMode = transform.Find("Info/studyMode").GetComponent<Text>();
        text_speed = transform.Find("Info/speed").GetComponent<Text>();
        text_speedContent = transform.Find("SpeedInfo/speed").GetComponent<Text>();
        // The child named Tip is kept as shadow and the one named Tips as tip: shadow stands in
        // for the speed controls, and tip is the timed message.
        shadow = transform.Find("Tip").gameObject;
        speedInfo = transform.Find("SpeedInfo").gameObject;
        tip = transform.Find("Tips").gameObject;

        btn_add = transform.Find("SpeedInfo/add").gameObject;
        btn_less = transform.Find("SpeedInfo/less").gameObject;
        btn_sure = transform.Find("Sure").gameObject;
        btn_cancle = transform.Find("Cancle").gameObject;
    }

    private void OnEnable()
    {
        ShowSongInfo(Singleton<GameManager>.Instance.praticeSong);
    }

    private void ShowSongInfo(PraticeSongInfo songInfo)
    {
        Singleton<GameManager>.Instance.SetTextName(text_songName, songInfo.songName);
        switch (songInfo.condition)
        {
            case 1:
                text_condition.text = "连击数不少于" + songInfo.conditionNumber;
                break;
            case 2:
                text_condition.text = "miss数不超过" + songInfo.conditionNumber;
                break;
            case 3:
                text_condition.text = "正确率不低于" + songInfo.conditionNumber + "%";
                break;
        }

        switch (songInfo.studyMode)
        {
            case 1:
                text_studyMode.text = "趣味模式";
                break;
            case 2:
                text_studyMode.text = "晋升模式";
                break;
            case 3:
                text_studyMode.text = "鼓谱模式";
                break;
        }

        text_speed.text = songInfo.speed.ToString();
        // When CheckSpeedState returns true for this song id, shadow is shown in place of the
        // speed controls; otherwise the controls are shown with the song's speed.
        if (Singleton<GameManager>.Instance.CheckSpeedState(songInfo.songId.ToString()))
        {
            shadow.Show();
            speedInfo.Hide();
        }
        else
        {
            shadow.Hide();
            speedInfo.Show();
            // A speed of up to two characters gets a leading zero, so 90 shows as "090" and 120
            // shows as "120"; after a button changes the speed, it is shown without padding.
            if (songInfo.speed.ToString().Length <= 2)
            {
                text_speedContent.text = "0" + songInfo.speed.ToString();
            }
            else
            {
                text_speedContent.text = songInfo.speed.ToString();
            }
        }
        // GameManager.speed restarts at the song's speed each time the popup opens, and it is the
        // value the speed buttons step.
        Singleton<GameManager>.Instance.speed = songInfo.speed;
    }


    private void Start()
    {
        // onDown and onPress run the same bounded step. Increments stop at 300 and decrements at
        // 30: at 299 one more step reaches 300, and after that nothing changes.
        EventTriggerListener.Get(btn_add).onDown = (go) =>
        {
            if (Singleton<GameManager>.Instance.speed < 300)
            {
                Singleton<GameManager>.Instance.speed++;
                text_speedContent.text = Singleton<GameManager>.Instance.speed.ToString();
            }
        };

        EventTriggerListener.Get(btn_add).onPress = (go) =>
       {
           if (Singleton<GameManager>.Instance.speed < 300)
           {
               Singleton<GameManager>.Instance.speed++;
               text_speedContent.text = Singleton<GameManager>.Instance.speed.ToString();
           }
       };

        EventTriggerListener.Get(btn_less).onDown = (go) =>
        {
            if (Singleton<GameManager>.Instance.speed > 30)
            {
                Singleton<GameManager>.Instance.speed--;
                text_speedContent.text = Singleton<GameManager>.Instance.speed.ToString();
            }
        };

        EventTriggerListener.Get(btn_less).onPress = (go) =>
       {
           if (Singleton<GameManager>.Instance.speed > 30)
           {
               Singleton<GameManager>.Instance.speed--;
               text_speedContent.text = Singleton<GameManager>.Instance.speed.ToString();
           }
       };

        EventTriggerListener.Get(btn_sure).onClick = (go) =>
        {
            // The save reply goes to CommonInterface.StartSaveHomework, not to this window.
            MidaFenGameNet.GetInstance().SaveHomeWork(1, Singleton<GameManager>.Instance.homeworkListInfo.homeworkId, CommonInterface.GetInstance().StartSaveHomework);
        };

        EventTriggerListener.Get(btn_cancle).onClick = (go) =>
          {
              // The flag is reset before the windows are rebuilt, so it triggers the rebuild only
              // once and the next Cancel just closes the popup.
              if (Singleton<GameManager>.Instance.bool_refreshHomework)
              {
                  Singleton<GameManager>.Instance.bool_refreshHomework = false;
                  UIManager.GetInstance().CloseAllWindow();
                  // Reopening the song window runs its OnEnable, which clears the song list and
                  // requests it again.
                  OpenUIWindow(WindowName.HomeWorkSongWindow.ToString());
              }
              else
              {
                  CloseUIWindow();
              }
          };
    }

    private void ShowTips(params object[] obj)
    {
        // Started by name so that OnDisable can stop it with StopCoroutine and the same name.
        StartCoroutine("ShowTip");
    }

    private IEnumerator ShowTip()
    {
        tip.Show();
        yield return new WaitForSeconds(2f);
        tip.Hide();
    }

    private void OnDisable()
    {
        text_songName.text = string.Empty;
        text_condition.text = string.Empty;
        text_studyMode.text = string.Empty;
        text_speed.text = string.Empty;
        text_speedContent.text = string.Empty;
        StopCoroutine("ShowTip");
    }


}
