/*
 * Transform kinds: Linear is 0 and AbsoluteValue is explicitly 2, leaving 1 unnamed.
 */
namespace AudioSynthesis.Sf2
{
    public enum TransformEnum
    {
        Linear,
        AbsoluteValue = 2
    }
}
