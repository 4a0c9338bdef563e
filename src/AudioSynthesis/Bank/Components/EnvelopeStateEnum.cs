/*
 * Envelope stages Delay to Release take values 0 to 5; None is 6.
 */
namespace AudioSynthesis.Bank.Components
{
    public enum EnvelopeStateEnum
    {
        Delay,
        Attack,
        Hold,
        Decay,
        Sustain,
        Release,
        None,
    }
}
