/*
 * Runs a nine-pad drum screen shown as a pop-up. InitData sets the mode from param[0]. Mode 1
 * shows the song's score panel and forwards each pad press to GameLogicManager. Mode 2 hides the
 * panel, stops the background music and opens a MIDI device for the current platform. Update polls
 * GameManager's hit counters and redraws the score texts when they change, and OnDisable undoes
 * the mode 2 setup.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using UnityMidi;

public class PerformWindow : BaseUIWindow
{
    private GameObject btn_close;
    private GameObject object_allBG;
    private GameObject object_allText;
    private GameObject object_fruitSign;

    private Toggle toggle_fruit;

    private Text text_perfect;
    private Text text_good;
    private Text text_miss;
    private Text text_name;
    private Text text_songName;

    /// <summary>
    /// Last seen values of GameManager counters; Update compares against them to avoid redrawing
    /// unchanged numbers.
    /// </summary>
    private int int_tempScore;

    private int int_tempMiss;
    private int int_tempMissAB;

    /// <summary>
    /// Mode 1 or 2, set by InitData and read by pad clicks and OnDisable.
    /// </summary>
    private int int_type = 1;

    private Image image_head;

    /// <summary>
    /// Index i holds image drum/i, and HitDrumPic indexes it directly by signal value.
    /// </summary>
    private List<Image> drumList;

    private void Awake()
    {
        CurrentUIType.uiWindowType = UIWindowType.PopUp;

        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;

        MsgDispatcher.RegisterEvent(this, WindowName.PerformWindow, "InitData", InitData);

        drumList = new List<Image>();

        btn_close = transform.Find("btn_close").gameObject;

        object_allBG = transform.Find("allBG").gameObject;

        object_allText = transform.Find("allText").gameObject;

        object_fruitSign = transform.Find("fruitSign").gameObject;

        text_perfect = transform.Find("allText/perfect").GetComponent<Text>();

        text_good = transform.Find("allText/good").GetComponent<Text>();

        text_miss = transform.Find("allText/miss").GetComponent<Text>();

        text_songName = transform.Find("allText/songName").GetComponent<Text>();

        text_name = transform.Find("name").GetComponent<Text>();

        toggle_fruit = transform.Find("fruitClick").GetComponent<Toggle>();

        image_head = transform.Find("head").GetComponent<Image>();

        // Pads and images are paired by child names 0 to 8; a missing child makes Find return
        // null, and the following call throws.
        for (int i = 0; i < 9; i++)
        {
            Image img = transform.Find("drum/" + i.ToString()).GetComponent<Image>();

            drumList.Add(img);

            GameObject btn = transform.Find("Btn/" + i.ToString()).gameObject;

            // The Button is added at runtime. The pad's name is parsed into the DrumNoteSignal, so
            // pad names must be integer text.
            btn.AddComponent<Button>().onClick.AddListener(()=> {

                btn.GetComponent<AudioSource>().Play();

                if (int_type == 1)
                {
                    // Only mode 1 sends the hit to the game logic; mode 2 just plays the sound and
                    // flashes the image.
                    GameLogicManager.Instance.HitDrumNoteSignal((DrumNoteSignal)int.Parse(btn.name));
                }
                
                HitDrumPic((DrumNoteSignal)int.Parse(btn.name));
            });
        }

        EventTriggerListener.Get(btn_close).onClick = delegate (GameObject obj) {
            CloseUIWindow();
        };

        toggle_fruit.onValueChanged.AddListener(delegate (bool isOn) {

            if (isOn)
            {
                object_fruitSign.Show();
            }
            else
            {
                object_fruitSign.Hide();
            }
        });
    }

    //初始化数据
    public void InitData(object[] param)
    {
        for(int i = 0; i < drumList.Count; i++)
        {
            drumList[i].color = new Color(1, 1, 1, 0);
        }

        // Switching on then off guarantees the listener runs with false, hiding fruitSign at the
        // start.
        toggle_fruit.isOn = true;

        toggle_fruit.isOn = false;

        GameManager.Instance.bool_perform = true;

        text_name.text = "Lv." + GameManager.Instance.userInfo.level + " " + GameManager.Instance.userInfo.name;

        image_head.sprite = GameManager.Instance.userInfo.headPic;

        // param[0] must be a boxed int; unboxing any other type throws InvalidCastException.
        int_type = (int)param[0];

        if (int_type == 1)
        {
            object_allBG.Show();

            object_allText.Show();

            text_songName.text = GameManager.Instance.currentSongInfo.songName;
        }else if(int_type == 2)
        {
            object_allBG.Hide();

            object_allText.Hide();

            AudioManager.GetInstance(null).StopBGM();

            MidiPlayer.GetInstance();

            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
            {

                GetWindowsDevice.OpenDevice();

            }else if(Application.platform == RuntimePlatform.Android)
            {
                AndroidInterface.GetInstance(null).GetDeviceCount();

                AndroidInterface.GetInstance(null).OpenMidiDevice();
            }
        }
    }

    //击打鼓
    public void HitDrumPic(DrumNoteSignal param)
    {
        int int_num = (int)param;

        // Signals 9 and 10 reuse drum image 1. For example, signal 10 flashes drumList[1]. Other
        // values must be 0 to 8, or indexing throws.
        if (int_num == 9 || int_num == 10)
        {
            int_num = 1;
        }

        if (drumList.Count > 0)
        {
            // DOKill cancels a fade still running from an earlier hit, so rapid hits restart the
            // flash at full opacity.
            drumList[int_num].DOKill();

            drumList[int_num].color = new Color(1, 1, 1, 1);

            // Fades to transparent over 0.15 seconds with an InExpo ease, and the completion
            // handler sets alpha 0 explicitly.
            drumList[int_num].DOFade(0, 0.15f).SetEase(Ease.InExpo).OnComplete(()=> {

                drumList[int_num].color = new Color(1, 1, 1, 0);

            });
        }
    }

    private void Update()
    {
        // Redraws when the score or either miss counter changed since the last draw.
        if (int_tempScore != GameManager.Instance.int_gameScore || int_tempMissAB != GameManager.Instance.int_missAB 
            || int_tempMiss != GameManager.Instance.int_miss)
        {
            int_tempScore = GameManager.Instance.int_gameScore;

            //显示ab分数
            if (GameManager.Instance.bool_ab)
            {
                // In AB mode only int_tempMissAB is refreshed; int_tempMiss is refreshed only in
                // the other branch.
                int_tempMissAB = GameManager.Instance.int_missAB;

                GameManager.Instance.SetTextNumber(GameManager.Instance.int_perfectAB, text_perfect, 4);

                GameManager.Instance.SetTextNumber(GameManager.Instance.int_goodAB, text_good, 4);

                GameManager.Instance.SetTextNumber(GameManager.Instance.int_missAB, text_miss, 4);
            }
            //显示a分数
            else
            {
                int_tempMiss = GameManager.Instance.int_miss;

                GameManager.Instance.SetTextNumber(GameManager.Instance.int_perfect, text_perfect, 4);

                GameManager.Instance.SetTextNumber(GameManager.Instance.int_good, text_good, 4);

                GameManager.Instance.SetTextNumber(GameManager.Instance.int_miss, text_miss, 4);
            }
        }
    }

    private void OnDisable()
    {
        // Clears bool_perform, which InitData set. In mode 2 it also restarts the common BGM and
        // closes the MIDI device for the platform.
        GameManager.Instance.bool_perform = false;

        if (int_type == 2)
        {

            AudioManager.GetInstance(null).PlayBGM("Audio/common/BGM");

            if (Application.platform == RuntimePlatform.Android)
            {

                AndroidInterface.GetInstance(null).StopSendMidi(false);

            }
            else if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
            {

                GetWindowsDevice.CloseMidiDevice();
            }
        }
    }

}
