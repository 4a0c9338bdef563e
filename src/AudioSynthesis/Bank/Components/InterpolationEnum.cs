/*
 * Interpolation choices: None is 0, the default, and CubicSpline is 3.
 */
namespace AudioSynthesis.Bank.Components
{
    public enum InterpolationEnum
    {
        None,
        Linear,
        Cosine,
        CubicSpline
    }
}
