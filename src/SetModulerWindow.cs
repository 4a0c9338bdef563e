/*
 * Maps incoming MIDI note numbers to nine drum slots and shows each mapping as a label in its
 * slot. Turning on a slot's toggle sets markDrum, and HitDrum records a new note against that slot
 * in DrumNoteSignalList and adds a label under the slot's "midi/midi" container. OnEnable rebuilds
 * the dictionary and labels from gamemanager.voiceSetInfo and opens the MIDI device for the
 * platform; OnDisable destroys the labels and closes the device. Saving writes the dictionary back
 * into voiceSetInfo, stores it as JSON through FileTool.EncryptCreateFile, then closes or asks for
 * confirmation when a slot has no note.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SetModulerWindow : BaseUIWindow
{
    Transform grid;
    Transform bar;

    GameObject btn_save;
    GameObject btn_close;
    GameObject btn_confirm;
    GameObject btn_cancel;
    GameObject object_toastTip;
    GameObject tip_save;

    List<Transform> drumPic;

    /// <summary>
    /// Keys are MIDI note numbers and values are slot indexes 0 to 8, so a note belongs to one slot
    /// while a slot may hold several notes.
    /// </summary>
    Dictionary<int, int> DrumNoteSignalList;
    /// <summary>
    /// Index of the selected slot, set by the toggle listeners; HitDrum assigns unmapped notes to
    /// it.
    /// </summary>
    int markDrum;

    Image image_signal;

    GameManager gamemanager;
    /// <summary>
    /// Lets only one conflict toast run at a time: HitDrum clears it when a toast starts and the
    /// toast's callback sets it again.
    /// </summary>
    bool isTips;

    private void Awake()
    {
        CurrentUIType.uiWindowType = UIWindowType.Fixed;
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;

        gamemanager = GameManager.Instance;

        DrumNoteSignalList = new Dictionary<int, int>();
        drumPic = new List<Transform>();

        grid = transform.Find("Window/grid");
        bar = transform.Find("Window/bar");

        btn_save = transform.Find("save").gameObject;
        btn_close = transform.Find("close").gameObject;
        object_toastTip = transform.Find("Toast").gameObject;
        tip_save = transform.Find("Tip").gameObject;
        btn_confirm = transform.Find("Tip/confirm").gameObject;
        btn_cancel = transform.Find("Tip/cancel").gameObject;

        image_signal = transform.Find("signal").GetComponent<Image>();

        EventTriggerListener.Get(btn_save).onClick = (go) =>
        {
            // The saved list is rebuilt from the dictionary, so mappings removed with a slot's
            // clear button are not kept.
            gamemanager.voiceSetInfo.DrumNoteSignal.Clear();
            foreach (int item in DrumNoteSignalList.Keys)
            {
                SetDrumMoudle moudle = new SetDrumMoudle();
                moudle.key = item;
                moudle.value = DrumNoteSignalList[item];
                gamemanager.voiceSetInfo.DrumNoteSignal.Add(moudle);
            }

            string json = LitJson.JsonMapper.ToJson(GameManager.Instance.voiceSetInfo);
            FileTool.EncryptCreateFile(AliYunManager.Instance.voiceSetPath, json);

            //保存时更新声音
            ValrerelDrumNoteSignal.UpdateDrumNoteSignal();
            bool istip = false;
            // A drum counts as unlinked when its "midi/midi" container has no children. The loop assumes
            // the grid has at least nine children.
            for (int i = 0; i < 9; i++)
            {
                if (grid.GetChild(i).Find("midi/midi").childCount == 0)
                {
                    istip = true;
                    break;
                }
            }

            if (istip)
            {
                // Confirm hides the tip and closes anyway; cancel only hides the tip, leaving the
                // window open for more mapping.
                tip_save.Show();
            }
            else
            {
                CloseUIWindow();
            }
            
        };
        EventTriggerListener.Get(btn_confirm).onClick = (go) =>
        {
            tip_save.Hide();
            CloseUIWindow();
        };
        EventTriggerListener.Get(btn_cancel).onClick = (go) =>
        {
            tip_save.Hide();
        };

        EventTriggerListener.Get(btn_close).onClick = (go) =>
        {
            CloseUIWindow();
        };
        // drumPic and the grid children are indexed in parallel, so entry i of each refers to the
        // same drum.
        for (int i = 0; i < 9; i++)
        {
            Transform trans = transform.Find("drumPic/" + i + "/Image");
            drumPic.Add(trans);
        }
        for (int i = 0; i < 9; i++)
        {
            Toggle temp = grid.GetChild(i).GetComponent<Toggle>();
            // Copies the loop variable so each closure keeps its own slot index.
            int tempInt = i;
            temp.onValueChanged.AddListener((isOn) =>
            {
                markDrum = tempInt;
                SelectDrum(tempInt);
            });
            GameObject clear = grid.GetChild(i).Find("clear").gameObject;
            // Clearing a slot removes its labels and every note mapped to it; the keys are
            // collected by GetKeyValue first because removing from a dictionary while enumerating
            // it throws.
            RegisterButtonClick(clear, () => {
                grid.GetChild(tempInt).Find("midi/midi").gameObject.DestroyChild();
                List<int> list = GetKeyValue(DrumNoteSignalList, tempInt);
                for (int j = 0; j < list.Count; j++)
                {
                    DrumNoteSignalList.Remove(list[j]);
                }

            }, false);
        }
    }
    private void OnEnable()
    {
        DrumNoteSignalList.Clear();
        // Setting false then true makes onValueChanged fire even when the first toggle was already
        // on, so markDrum ends at 0 and the first picture is shown.
        grid.GetChild(0).GetComponent<Toggle>().isOn = false;
        grid.GetChild(0).GetComponent<Toggle>().isOn = true;

        UnityMidi.MidiPlayer p1 = UnityMidi.MidiPlayer.GetInstance();
        GameManager.Instance.bool_setMoudle = true;

        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            GetWindowsDevice.OpenDevice();
        }else if (Application.platform == RuntimePlatform.Android)
        {
            AndroidInterface.GetInstance().GetDeviceCount();
            AndroidInterface.GetInstance().OpenMidiDevice();

        }
        // A note listed twice in the saved data gets a label each time, while the dictionary keeps
        // the slot from its first entry.
        if (gamemanager.voiceSetInfo.DrumNoteSignal.Count > 0)
        {

            Debug.LogError("信号：" + gamemanager.voiceSetInfo.DrumNoteSignal.Count);
            for (int i = 0; i < gamemanager.voiceSetInfo.DrumNoteSignal.Count; i++)
            {
               
                SetDrumMoudle moudle = gamemanager.voiceSetInfo.DrumNoteSignal[i];
                CreateDrumNoteSignal(moudle.key, moudle.value);
                if (!DrumNoteSignalList.ContainsKey(moudle.key))
                {
                    DrumNoteSignalList.Add(moudle.key, moudle.value);
                }
            }

        }

        bar.GetComponent<Scrollbar>().value = 1;

        isTips = true;
        // Alpha 0 hides the hit indicator until HitDrumAni flashes it.
        image_signal.color = new Color(0, 1, 0, 0);
        object_toastTip.Hide();
        tip_save.Hide();
    }
    void CreateDrumNoteSignal(int signal, int parIndex)
    {
        Transform parent = grid.GetChild(parIndex).Find("midi/midi");
        GameObject prefab = Resources.Load("PrefabData/signalItem") as GameObject;
        GameObject item = Instantiate(prefab, parent);
        // The label is named after the note number and added under the grid child at parIndex.
        item.name = signal.ToString();
        item.GetComponent<Text>().text = "midi\n#" + signal;

    }
    private void OnDisable()
    {
        // Labels are destroyed here, and OnEnable clears the dictionary, so each opening rebuilds
        // both from voiceSetInfo without duplicates.
        for (int i = 0; i < 9; i++)
        {
            grid.GetChild(i).Find("midi/midi").gameObject.DestroyChild();
        }
        GameManager.Instance.bool_setMoudle = false;
       
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidInterface.GetInstance().StopSendMidi(false);
        }else if(Application.platform == RuntimePlatform.WindowsPlayer)
        {
            GetWindowsDevice.CloseMidiDevice();
        }

    }

    /// <summary>
    /// An unmapped note goes to markDrum; a note mapped to another slot is left unchanged and a
    /// toast names that slot; a note already on markDrum changes nothing. For example, with note 38
    /// on slot 2 and markDrum 4, the toast shows slot 2's name. Every call flashes the indicator.
    /// </summary>
    public void HitDrum(int noteId)
    {
        if (!DrumNoteSignalList.ContainsKey(noteId))
        {
            DrumNoteSignalList.Add(noteId, markDrum);
            CreateDrumNoteSignal(noteId, markDrum);
        }else if(isTips && markDrum!=DrumNoteSignalList[noteId])
        {
            isTips = false;
            string tempStr = grid.GetChild(DrumNoteSignalList[noteId]).Find("name").GetComponent<Text>().text;
            string info = "该信号与已设置 [" + tempStr + "] 信号冲突";
            ToastTipFunction(info,()=> { isTips = true; });
        }
        HitDrumAni();
    }

    void HitDrumAni()
    {
        // Stops a running fade so rapid hits restart from full opacity instead of stacking tweens.
        image_signal.DOKill();
        image_signal.color = new Color(0, 1, 0,1);
        // Fades to transparent over 0.25 seconds, and the completion handler sets alpha to 0 once
        // more.
        image_signal.DOFade(0,0.25f).SetEase(Ease.InExpo).OnComplete(()=>{
            image_signal.color = new Color(0, 1, 0, 0);
        });

    }

    void SelectDrum(int signal)
    {
        // Shows only the picture at the given slot index and hides the other pictures.
        for (int i = 0; i < drumPic.Count; i++)
        {
            if (i == signal)
            {
                drumPic[i].gameObject.Show();
            }
            else
            {
                drumPic[i].gameObject.Hide();
            }
        }
    }

    /// <summary>
    /// 返回所有值等于value的key
    /// </summary>
    List<int> GetKeyValue(Dictionary<int, int> tempDic, int value)
    {

        // For {36:0, 38:2, 40:0} with value 0, this returns [36, 40]; an empty dictionary gives an
        // empty list.
        List<int> list = new List<int>();
        foreach (int item in tempDic.Keys)
        {
            if (tempDic[item] == value)
            {
                list.Add(item);
            }
        }
        return list;
    }

    public void ToastTipFunction(string info, System.Action action = null)
    {
        // The coroutine runs on this component, so disabling the window stops it before the
        // callback runs; OnEnable's reset of isTips covers that case.
        StartCoroutine(ShowToastTip(info, action));
    }
    IEnumerator ShowToastTip(string info, System.Action action = null)
    {
        object_toastTip.Show();
        object_toastTip.transform.Find("Text").GetComponent<Text>().text = info;
        // The toast stays for two seconds, then its text is cleared and the callback, if any,
        // runs.
        yield return new WaitForSeconds(2f);
        object_toastTip.Hide();
        object_toastTip.transform.Find("Text").GetComponent<Text>().text = string.Empty;
        if (action != null)
        {
            action();
        }
    }
}
