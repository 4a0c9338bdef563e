/// <summary>
/// music状态
/// </summary>
public enum MidiState
{
    /// <summary>
    /// Stop is 0, so it is the default state.
    /// </summary>
    Stop,
    Play,
    Pause,
}
