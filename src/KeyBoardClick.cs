using UnityEngine;
using UnityMidi;

/// <summary>
/// Maps keys A to L to drum pads, so the game can be played without a MIDI kit.
/// </summary>
public class KeyBoardClick : MonoBehaviour {

    
    private bool isDown = false;
    /// <summary>
    /// GameStart adds one on WindowsPlayer (it was InputTest there) that lives on; one added later
    /// by the game scene is switched off, so a key sends one hit.
    /// </summary>
    static KeyBoardClick first;
	// Use this for initialization
	void Start () {
		if (first != null && first != this) enabled = false; else first = this;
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
                GameLogicManager.Instance.HitDrumNoteSignal( DrumNoteSignal.CRASH);
            }
            if (Input.GetKeyDown(KeyCode.S))
            {
                GameLogicManager.Instance.HitDrumNoteSignal(DrumNoteSignal.HIHAT  );
            }
            if (Input.GetKeyDown(KeyCode.D))
            {
                GameLogicManager.Instance.HitDrumNoteSignal(DrumNoteSignal.SNARE);
            }
            if (Input.GetKeyDown(KeyCode.F))
            {
                GameLogicManager.Instance.HitDrumNoteSignal( DrumNoteSignal.KICK );
            }
            if (Input.GetKeyDown(KeyCode.G))
            {
                GameLogicManager.Instance.HitDrumNoteSignal(DrumNoteSignal.TOM1 );
            }
            if (Input.GetKeyDown(KeyCode.H))
            {
                GameLogicManager.Instance.HitDrumNoteSignal(DrumNoteSignal.TOM2  );
            }
            if (Input.GetKeyDown(KeyCode.J))
            {
                GameLogicManager.Instance.HitDrumNoteSignal(DrumNoteSignal.TOM3  );
            }
            if (Input.GetKeyDown(KeyCode.K))
            {
                GameLogicManager.Instance.HitDrumNoteSignal(DrumNoteSignal.RIDE  );
            }
            if (Input.GetKeyDown(KeyCode.L))
            {
                GameLogicManager.Instance.HitDrumNoteSignal(DrumNoteSignal.CRASH2  );
            }
            
        }
    }
}
