/// <summary>
/// 音轨命令
/// </summary>
public enum NoteCommand
{
    /// <summary>
    /// Commands numbered 0 to 6, not MIDI status bytes.
    /// </summary>
    NoteOff = 0, 
    NoteOn = 1,
    PolyTouch = 2, 
    Control = 3,
    Program = 4, 
    Pressure = 5, 
    Bend = 6,
}
