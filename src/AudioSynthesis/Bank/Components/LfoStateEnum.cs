/*
 * Two Lfo states: Delay is 0, the default, and Sustain is 1.
 */
namespace AudioSynthesis.Bank.Components
{
    public enum LfoStateEnum
    {
        Delay,
        Sustain
    }
}
