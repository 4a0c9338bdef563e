using UnityEngine;
using CALRILIX;
using GameData;
using UnityMidi;

/// <summary>
/// Maps keys A to L to drum pads, so the game can be played without a MIDI kit.
/// </summary>
public class KeyBoardClick : MonoBehaviour {

    
    private bool isDown = false;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // Key presses are ignored unless a song is playing.
        if (GameManager.Instance.currentMidiState == MidiState.Play)
        {
            // These are separate ifs, not else-ifs, so several keys pressed in the same frame each
            // send a hit. GetKeyDown fires once per press, not while a key is held.
            if (Input.GetKeyDown(KeyCode.A))
            {
                // A sends CRASH and L sends CRASH2.
                GameLogicManager.Instance.HitDrumNoteSignal( AudioSynthesis.Midi.DrumNoteSignal.CRASH);
            }
            if (Input.GetKeyDown(KeyCode.S))
            {
                GameLogicManager.Instance.HitDrumNoteSignal(AudioSynthesis.Midi.DrumNoteSignal.HIHAT  );
            }
            if (Input.GetKeyDown(KeyCode.D))
            {
                GameLogicManager.Instance.HitDrumNoteSignal(AudioSynthesis.Midi.DrumNoteSignal.SNARE);
            }
            if (Input.GetKeyDown(KeyCode.F))
            {
                GameLogicManager.Instance.HitDrumNoteSignal( AudioSynthesis.Midi.DrumNoteSignal.KICK );
            }
            if (Input.GetKeyDown(KeyCode.G))
            {
                GameLogicManager.Instance.HitDrumNoteSignal(AudioSynthesis.Midi.DrumNoteSignal.TOM1 );
            }
            if (Input.GetKeyDown(KeyCode.H))
            {
                GameLogicManager.Instance.HitDrumNoteSignal(AudioSynthesis.Midi.DrumNoteSignal.TOM2  );
            }
            if (Input.GetKeyDown(KeyCode.J))
            {
                GameLogicManager.Instance.HitDrumNoteSignal(AudioSynthesis.Midi.DrumNoteSignal.TOM3  );
            }
            if (Input.GetKeyDown(KeyCode.K))
            {
                GameLogicManager.Instance.HitDrumNoteSignal(AudioSynthesis.Midi.DrumNoteSignal.RIDE  );
            }
            if (Input.GetKeyDown(KeyCode.L))
            {
                GameLogicManager.Instance.HitDrumNoteSignal(AudioSynthesis.Midi.DrumNoteSignal.CRASH2  );
            }
            
        }
    }
}
