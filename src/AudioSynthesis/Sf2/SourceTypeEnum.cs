/*
 * Source curve shapes Linear, Concave, Convex and Switch take values 0 to 3.
 */
namespace AudioSynthesis.Sf2
{
    public enum SourceTypeEnum
    {
        Linear,
        Concave,
        Convex,
        Switch
    }
}
