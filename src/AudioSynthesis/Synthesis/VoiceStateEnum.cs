/*
 * Voice states Stopped, Stopping and Playing; Stopped is 0, the default.
 */
namespace AudioSynthesis.Synthesis
{
    public enum VoiceStateEnum
    {
        Stopped,
        Stopping,
        Playing
    }
}
