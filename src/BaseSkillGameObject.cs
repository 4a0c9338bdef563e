/*
 * Represents one judged note in a skill exercise. Init copies the note, shifts its time by the
 * voice delay and picks the prefab path for the marker shown once the note is judged.
 * ChangeGameObject, called on a hit or a miss, instantiates that prefab under the root, tints it
 * and reports the result to the open BaseSkillWindow. FixedUpdate turns a note still unjudged 400
 * ms after its time into a miss, and bool_End stops FixedUpdate from judging it twice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityMidi;

public class BaseSkillGameObject : MonoBehaviour, IMsgSender, IMsgReceiver
{
    public Transform tra_Root;
    public MidiNoteInfo currentNoteInfo;
    public DrumNoteSignal currentDrum;
    private string picturePath;
    private Color HittedColor = new Color(0, 120 / 255f, 0, 1);
    private Color MissColor = new Color(176 / 255f, 0, 0, 1);

    private float missTime = 400;

    private bool bool_End = false;

    /// <summary>
    /// Drums whose marker path is chosen by note type instead of the note's own prefab folder; only
    /// the keys are read.
    /// </summary>
    private Dictionary<DrumNoteSignal, int> condition = new Dictionary<DrumNoteSignal, int>();

    public void Init(Transform root, MidiNoteInfo data)
    {
        if (data.MidiNoteSignal == DrumNoteSignal.OPENHIHAT || data.MidiNoteSignal == DrumNoteSignal.CLOSEHIHAT)
        {
            currentDrum = DrumNoteSignal.HIHAT;
        }
        else
        {
            currentDrum = data.MidiNoteSignal;
        }

        tra_Root = root;

        currentNoteInfo = data.CopySelf();

        currentNoteInfo.startTime = currentNoteInfo.startTime + GameManager.Instance.voiceSetInfo.delayTime;

        if (currentNoteInfo.startTime < 0)
        {
            currentNoteInfo.startTime = 0;
        }

        // Dictionary.Add throws on an existing key, so Init must run only once per instance.
        condition.Add(DrumNoteSignal.KICK, 1);

        condition.Add(DrumNoteSignal.TOM1, 1);

        condition.Add(DrumNoteSignal.TOM2, 1);

        condition.Add(DrumNoteSignal.TOM3, 1);

        condition.Add(DrumNoteSignal.SNARE, 1);

        // prefabPath must contain a '/', or LastIndexOf returns -1 and Substring throws. For drums
        // outside condition, a path such as 'a/b/c' becomes 'a/b/1' below.
        picturePath = currentNoteInfo.prefabPath.Substring(0, currentNoteInfo.prefabPath.LastIndexOf("/"));

        if (condition.ContainsKey(currentNoteInfo.MidiNoteSignal))
        {

            // A kick with bool_part set uses the 'down' prefabs; the other four drums, and a kick
            // without bool_part, use the tom set. Whole, half and any other note type each select
            // a different prefab.
            if (HandleDrumSpectrum.Instance.bool_part && currentNoteInfo.MidiNoteSignal == DrumNoteSignal.KICK)
            {
                if (currentNoteInfo.midiNoteType == DrumNoteType.WholeNote)
                {
                    picturePath = ResoursePath.Prefab_Drum + "kick/1";
                }
                //二分音符
                else if (currentNoteInfo.midiNoteType == DrumNoteType.HalfNote)
                {
                    picturePath = ResoursePath.Prefab_Drum + "other/downhalf";
                }
                //四分音符
                else
                {
                    picturePath = ResoursePath.Prefab_Drum + "other/downNoteHead";
                }
            }
            else
            {
                if (currentNoteInfo.midiNoteType == DrumNoteType.WholeNote)
                {
                    picturePath = ResoursePath.Prefab_Drum + "tom123/1";
                }
                //二分音符
                else if (currentNoteInfo.midiNoteType == DrumNoteType.HalfNote)
                {
                    picturePath = ResoursePath.Prefab_Drum + "other/half";
                }
                //四分音符
                else
                {
                    picturePath = ResoursePath.Prefab_Drum + "other/noteHead";
                }
            }

        }
        else
        {
            picturePath += "/1";
        }
    }

    public void ChangeGameObject(bool param, int param1)
    {
       // This is set first, so FixedUpdate cannot judge the note again.
       bool_End = true;

       GameObject tempObj = (GameObject)Resources.Load(picturePath, typeof(GameObject));

       GameObject objModel = GameObject.Instantiate(tempObj);

       objModel.transform.SetParent(tra_Root);

       objModel.transform.localScale = Vector3.one;

       objModel.transform.localPosition = Vector3.zero;

       BaseSkillWindow tempWindow = (BaseSkillWindow)UIManager.GetInstance().GetWindowByName(WindowName.BaseSkillWindow.ToString());

       if (param)
       {
            objModel.GetComponent<Image>().color = HittedColor;


            // On a hit, param1 of 1 reports a perfect and 2 a good; any other value only tints the
            // marker.
            if (param1 == 1)
            {
                if (tempWindow != null)
                {
                    tempWindow.PerfectHit();
                }
            }
            else if (param1 == 2)
            {

                if (tempWindow != null)
                {
                    tempWindow.GoodHit();
                }
            }

        }
        else
        {

            objModel.GetComponent<Image>().color = MissColor;

            if (tempWindow != null)
            {
                tempWindow.MissHit();
            }
        }

        // The note leaves the window's list on both a hit and a miss. With no BaseSkillWindow
        // open, the marker is still created but nothing is reported.
        if (tempWindow != null)
        {
            tempWindow.RemoveBaseProObject(this);
        }


    }

    private void FixedUpdate()
    {
        // For example, a note with startTime 2000 ms becomes a miss once playback reaches 2400 ms,
        // and only while the MIDI state is Play.
        if (GameManager.Instance.currentMidiState == MidiState.Play && !bool_End && MidiPlayer.GetInstance().CurrentTime >= currentNoteInfo.startTime + missTime)
        {
            ChangeGameObject(false, 0);
        }

    }

}
