/*
 * Waveform kinds with explicit values 0 to 5, SampleData being 4.
 */
namespace AudioSynthesis.Bank.Components
{
    public enum WaveformEnum
    {
        Sine = 0,
        Square = 1,
        Saw = 2,
        Triangle = 3,
        SampleData = 4,
        WhiteNoise = 5,
    }
}
