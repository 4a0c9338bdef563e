/*
 * Pan formula choices named for their centre level; Neg3dBCenter is 0.
 */
namespace AudioSynthesis.Synthesis
{
    public enum PanFormulaEnum
    {
        Neg3dBCenter,
        Neg6dBCenter,
        ZeroCenter
    }
}
