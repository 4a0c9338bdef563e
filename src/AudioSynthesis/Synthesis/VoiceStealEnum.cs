/*
 * Voice steal choices Oldest, Quietest or Skip, with Oldest as 0.
 */
namespace AudioSynthesis.Synthesis
{
    public enum VoiceStealEnum
    {
        Oldest,
        Quietest,
        Skip
    }
}
