/*
 * Public handlers that each trigger one action through app singletons: Bluetooth setup, MP3 checks
 * and downloads, score submission, MIDI loading, payment requests and share queries. Network calls
 * take a HandleJsonData callback. The payment callbacks pull one field from the returned JSON and
 * pass it to AndroidInterface. Click3 schedules Testmidi by name so that it runs after the scene
 * change.
 */
using AudioSynthesis.Midi;
using DG.Tweening;
using LitJson;
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BtnClick : MonoBehaviour
{
    public GameObject objGame;
    public GameObject objGame1;
    static OnComplete completeCallback = null;
    private static Action firstCallback = null;
    private static Action secondCallback = null;
    /// <summary>
    /// 打开蓝牙
    /// </summary>
    public void OpenBluetoothDevice()
    {
        UnityMidi.MidiPlayer.GetInstance();
        AndroidInterface.GetInstance().OpenBlueTooth();
    }

    /// <summary>
    /// 连接设备
    /// </summary>
    public void ConnectDevice()
    {
        AndroidInterface.GetInstance().ConnectBlueToothDevice(string.Empty);
    }

    public void BoolExistMP3()
    {
        AliYunManager.Instance.BoolExistMP3();
    }

    public void DownloadMP3()
    {
        AliYunManager.Instance.DownloadMP3(() => { });
    }

    public void Click1()
    {
        // Every count argument is the MIDI note list size doubled, with zeros in the third and
        // sixth positions; with 50 entries the call gets 100, 100, 0, 100, 100, 0.
        CommonInterface.GetInstance().EndSaveLevelMode(GameManager.Instance.midiFileDataList.Count * 2,
                                            GameManager.Instance.midiFileDataList.Count * 2,
                                            0,
                                            GameManager.Instance.midiFileDataList.Count * 2,
                                            GameManager.Instance.midiFileDataList.Count * 2,
                                            0);
    }

    public void Click()
    {
        // Integer Random.Range excludes its maximum, so the score lands in [Count-20, Count-1].
        // With 50 notes a score of 45 gives 5 misses, a max combo of 45 and 45 perfects. With
        // fewer than 20 notes the lower bound is negative.
        GameManager.Instance.int_gameScore = UnityEngine.Random.Range(GameManager.Instance.midiFileDataList.Count - 20, GameManager.Instance.midiFileDataList.Count);
        GameManager.Instance.int_miss = GameManager.Instance.midiFileDataList.Count - GameManager.Instance.int_gameScore;
        GameManager.Instance.int_maxCombo = GameManager.Instance.int_gameScore;
        GameManager.Instance.int_good = 0;
        GameManager.Instance.int_perfect = GameManager.Instance.int_gameScore;
        // Set before SaveRecordEnd starts, so it is already in place when the reply is handed to
        // EndSaveServer.
        CommonInterface.OnCompleteFunc = new Action(() =>
        {
            CommonInterface.GetInstance().SongRankInfo();
        });
        MidaFenGameNet.GetInstance().SaveRecordEnd(new MidaFenGameNet.HandleJsonData(CommonInterface.GetInstance().EndSaveServer));
    }

    public void Click3()
    {
        UIManager.GetInstance().CloseAllWindow();
        SceneManager.LoadScene(3);
        // Invoke finds Testmidi by its string name, so renaming that method silently breaks this
        // call. The 0.1 s wait lets the requested scene load take effect first.
        Invoke("Testmidi", 0.1f);
    }

    public void Testmidi()
    {
        string midiFilePathLocal = AliYunManager.Instance.midiFilePathLocal + "1.mid";
        Debug.LogError(midiFilePathLocal);
        if (FileTool.BoolExistFile(midiFilePathLocal))
        {
            UnityMidi.MidiPlayer.GetInstance().LoadMidiData(midiFilePathLocal, -1, () =>
            {
                int tempSpeed = (int)UnityMidi.MidiPlayer.GetInstance().Tempo;
                // The fallback of 80 affects only the logged value; tempSpeed is not stored.
                if (tempSpeed == 0)
                {
                    tempSpeed = 80;
                }
                Debug.LogError(tempSpeed);
            });
        }
    }

    public void ALiPayTest()
    {
        MidaFenGameNet.GetInstance().ALiPayInfo(1, 1,new MidaFenGameNet.HandleJsonData (TestPay));
    }

    public void WechatPayTest()
    {
        MidaFenGameNet.GetInstance().WechatPayInfo(1, 1, new MidaFenGameNet.HandleJsonData(TestPay1));
    }
    private void TestPay(LitJson.JsonData data)
    {
        string payInfo = data["aliPay"].ToString();

        AndroidInterface.GetInstance().AliPay(payInfo);
        Debug.LogError(payInfo);
    }

    private void TestPay1(LitJson.JsonData data)
    {
        LitJson.JsonData js = data["msg"];
        // The "msg" object is turned back into JSON text and mapped onto WechatPayInfo, so its
        // member names must match that type.
        WechatPayInfo wechatpayInfo = LitJson.JsonMapper.ToObject<WechatPayInfo>(js.ToJson());

        AndroidInterface.GetInstance().WeChatPay(wechatpayInfo);
    }

    private void TestSpped(int tempSpeed)
    {
        Debug.LogError(tempSpeed);
    }

    public void TestInstallAPK()
    {
        string testAPKPath = AliYunManager.Instance.rootPath + "MidaFenDaRen/midafen.apk";
        AndroidInterface.GetInstance().InstallApk(testAPKPath);
    }

    // Use this for initialization
    void Start()
    {
    }

    void MyPingPongX(float from, float to, float moveTime)
    {
        // Each finished tween starts the next one with from and to swapped, so objGame keeps
        // moving linearly between the two X positions.
        objGame.transform.DOLocalMoveX(to, moveTime).SetEase(Ease.Linear).OnComplete(() =>
        {
            MyPingPongX(to, from, moveTime);
        });
    }
    void MyPingPongY(float from, float to, float moveTime)
    {
        objGame1.transform.DOLocalMoveY(to, moveTime).SetEase(Ease.Linear).OnComplete(() =>
        {
            MyPingPongY(to, from, moveTime);
        });
    }

    public void ShareTest(int type = 1)
    {
        // Type 1, 2 or 3 picks one of the first three share queries, and any other value searches
        // for "j". Every reply goes to the JsonData overload, which ignores it.
        if (type == 1)
        {
            MidaFenGameNet.GetInstance().SharePublicSong(1, new MidaFenGameNet.HandleJsonData(ShareTest));
            return;
        }
        else if (type == 2)
        {
            MidaFenGameNet.GetInstance().ShareClassifyInfo(new MidaFenGameNet.HandleJsonData(ShareTest));
        }
        else if (type == 3)
        {
            MidaFenGameNet.GetInstance().ShareSelfSong(1, 2, new MidaFenGameNet.HandleJsonData(ShareTest));
        }
        else
        {
            MidaFenGameNet.GetInstance().ShareSearchSong( "j", new MidaFenGameNet.HandleJsonData(ShareTest));
        }
    }


    private void ShareTest(LitJson.JsonData data)
    {

    }
}
