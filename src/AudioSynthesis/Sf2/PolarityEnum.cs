/*
 * Polarity choices: Unipolar is 0, the default, and Bipolar is 1.
 */
namespace AudioSynthesis.Sf2
{
    public enum PolarityEnum
    {
        Unipolar,
        Bipolar
    }
}
