/*
 * Shows an A-B range panel with a short countdown. Awake caches the labels under the ShowInfo,
 * ShowProInfo and TipInfo children once, by path. Each time the window is enabled, OnEnable writes
 * GameManager's int_ABStart and int_ABEnd into all three groups and picks the visible groups from
 * the game mode. It then starts ShowTimer, which counts 3, 2, 1 in the tip group and hides it.
 * OnDisable blanks every label, so a reopened window never shows the previous range before
 * OnEnable refills it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ABShowWindow : BaseUIWindow
{
    private GameObject GObject_showInfo;
    private GameObject GObject_tipInfo;
    private GameObject GObject_showProInfo;
    private Text text_startNumber;
    private Text text_endNumber;
    private Text text_startPro;
    private Text text_endPro;
    private Text tipStart;
    private Text tipEnd;
    private Text tipNumber;
    /// <summary>
    /// Countdown value for ShowTimer; OnEnable resets it to 3 before starting the coroutine.
    /// </summary>
    private int temp;

    void Awake()
    {
        CurrentUIType.uiWindowType = UIWindowType.Fixed;
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
        CurrentUIType.Scene = LGameScene.Game;
        // The prefab must contain these exact child names; ShowInfo and ShowProInfo share the
        // startNumber and endNumber label names.
        GObject_showInfo = transform.Find("ShowInfo").gameObject;
        GObject_showProInfo = transform.Find("ShowProInfo").gameObject;
        GObject_tipInfo = transform.Find("TipInfo").gameObject;
        text_startNumber = GObject_showInfo.transform.Find("startNumber").GetComponent<Text>();
        text_endNumber = GObject_showInfo.transform.Find("endNumber").GetComponent<Text>();
        text_startPro = GObject_showProInfo.transform.Find("startNumber").GetComponent<Text>();
        text_endPro = GObject_showProInfo.transform.Find("endNumber").GetComponent<Text>();
        tipStart = GObject_tipInfo.transform.Find("start").GetComponent<Text>();
        tipEnd = GObject_tipInfo.transform.Find("end").GetComponent<Text>();
        tipNumber = GObject_tipInfo.transform.Find("tip").GetComponent<Text>();
    }

    private void OnEnable()
    {
        temp = 3;
        // Drum mode keeps only the tip group visible; other modes show the plain range group and
        // the tip, and the pro group stays hidden in both branches.
        if (Singleton<GameLogicManager>.Instance.currentMode == LGameMode.DrumMode)
        {
            GObject_showInfo.Hide();
            GObject_showProInfo.Hide();
            GObject_tipInfo.Show();
        }
        else
        {
            GObject_showProInfo.Hide();
            GObject_tipInfo.Show();
            GObject_showInfo.Show();
        }
        text_startNumber.text = Singleton<GameManager>.Instance.int_ABStart.ToString();
        text_endNumber.text = Singleton<GameManager>.Instance.int_ABEnd.ToString();
        text_startPro.text = Singleton<GameManager>.Instance.int_ABStart.ToString();
        text_endPro.text = Singleton<GameManager>.Instance.int_ABEnd.ToString();
        tipStart.text = Singleton<GameManager>.Instance.int_ABStart.ToString();
        tipEnd.text = Singleton<GameManager>.Instance.int_ABEnd.ToString();
        // Each countdown number is held for 1 / runSpeed seconds, so the step length scales
        // inversely with the run speed.
        float tempTime = 1 / GameManager.Instance.runSpeed;
        StartCoroutine(ShowTimer(tempTime));
    }

    private IEnumerator ShowTimer(float tempTime = 1)
    {
        // Each pass shows the number, waits, then decrements it; after the third wait temp reaches
        // 0, the tip group is hidden and the loop condition ends the coroutine.
        while (temp > 0)
        {
            tipNumber.text = temp.ToString();
            yield return new WaitForSeconds(tempTime);
            temp--;
            if (temp <= 0)
            {
                GObject_tipInfo.Hide();
                StopCoroutine("ShowTimer");
            }
        }
    }

    private void OnDisable()
    {
        text_startNumber.text = string.Empty;
        text_endNumber.text = string.Empty;
        text_startPro.text = string.Empty;
        text_endPro.text = string.Empty;
        tipStart.text = string.Empty;
        tipEnd.text = string.Empty;
        tipNumber.text = string.Empty;
    }
}
