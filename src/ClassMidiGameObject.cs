/*
 * Tracks one note for the key currentToken. Init or InitDrum stores the note's time with the voice
 * delay applied and resolves its drum. ShowGameObject shows the note and adds it to that key's
 * GameManager.drumShowInfoDic entry, and HitGameObject or a timeout in Update removes it again and
 * destroys the root. A note not hit within 400 ms of its time counts as a miss in that key's
 * classRankDic entry and ends the current combo.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityMidi;

public class ClassMidiGameObject : MonoBehaviour, IMsgReceiver, IMsgSender
{
    private Transform tra_root;

    public string currentToken;

    private float timeValue = 400;

    public MidiFileData currentNoteInfo;

    public DrumNoteSignal currentDrum;

    private bool bool_hit = false;

    public void Init(Transform root, MidiFileData data, string tempToken)
    {
        tra_root = root;

        currentNoteInfo = new MidiFileData();

        currentNoteInfo.command = data.command;

        currentNoteInfo.dynamics = data.dynamics;

        currentNoteInfo.noteId = data.noteId;

        currentNoteInfo.speed = data.speed;

        currentNoteInfo.time = data.time + GameManager.Instance.voiceSetInfo.delayTime;

        if (currentNoteInfo.time < 0)
        {
            currentNoteInfo.time = 0;
        }

        currentNoteInfo.timeValue = data.timeValue;

        // noteId is mapped to a drum through ValrerelDrumNoteSignal, and open and closed hihat
        // then collapse to HIHAT.
        currentDrum = ValrerelDrumNoteSignal.MIDIFileNoteSignal(currentNoteInfo.noteId);
        if (currentDrum == DrumNoteSignal.OPENHIHAT || currentDrum == DrumNoteSignal.CLOSEHIHAT)
        {
            currentDrum = DrumNoteSignal.HIHAT;
        }
        root.localScale = Vector3.one;

        currentToken = tempToken;
    }

    /// <summary>
    /// Unlike Init, this copies only time, timeValue and noteId; command, dynamics and speed keep
    /// their default values.
    /// </summary>
    public void InitDrum(Transform root, MidiNoteInfo data, string tempToken)
    {
        tra_root = root;

        currentNoteInfo = new MidiFileData();

        currentNoteInfo.time = data.startTime + GameManager.Instance.voiceSetInfo.delayTime;

        if (currentNoteInfo.time < 0)
        {
            currentNoteInfo.time = 0;
        }
        currentNoteInfo.timeValue = data.timeValue;

        if (data.MidiNoteSignal == DrumNoteSignal.OPENHIHAT || data.MidiNoteSignal == DrumNoteSignal.CLOSEHIHAT)
        {
            currentDrum = DrumNoteSignal.HIHAT;
        }
        else
        {
            currentDrum = data.MidiNoteSignal;
        }

        root.localScale = Vector3.one;

        currentToken = tempToken;

        currentNoteInfo.noteId = data.noteId;

    }

    public void HitGameObject()
    {
        bool_hit = true;

        // currentToken must already be a key in drumShowInfoDic, or the indexer throws.
        GameManager.Instance.drumShowInfoDic[currentToken].Remove(this);

        Destroy(tra_root.gameObject);
    }

    public void ShowGameObject()
    {
        tra_root.gameObject.Show();

        GameManager.Instance.drumShowInfoDic[currentToken].Add(this);
    }

    private void Update()
    {
        if (GameManager.Instance.currentMidiState == MidiState.Play)
        {
            CheckGameObjectState();
        }
    }


    private void CheckGameObjectState()
    {
        if (!bool_hit && MidiPlayer.GetInstance().CurrentTime >= currentNoteInfo.time + timeValue)
        {
            // A miss keeps the streak as the best combo if it is larger, then resets it:
            // currentCombo 7 over combo 5 sets combo to 7 and currentCombo to 0.
            GameManager.Instance.classRankDic[currentToken].miss++;

            if (GameManager.Instance.classRankDic[currentToken].currentCombo > GameManager.Instance.classRankDic[currentToken].combo)
            {
                GameManager.Instance.classRankDic[currentToken].combo = GameManager.Instance.classRankDic[currentToken].currentCombo;

            }
            GameManager.Instance.classRankDic[currentToken].currentCombo = 0;

            GameManager.Instance.drumShowInfoDic[currentToken].Remove(this);

            Destroy(tra_root.gameObject);
        }

    }


}
