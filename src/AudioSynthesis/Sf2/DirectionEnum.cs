/*
 * Two directions: MinToMax is 0, the default, and MaxToMin is 1.
 */
namespace AudioSynthesis.Sf2
{
    public enum DirectionEnum
    {
        MinToMax,
        MaxToMin
    }
}
