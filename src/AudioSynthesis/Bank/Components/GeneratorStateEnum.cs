/*
 * Generator loop phases PreLoop, Loop, PostLoop and Finished take values 0 to 3.
 */
namespace AudioSynthesis.Bank.Components
{
    public enum GeneratorStateEnum
    {
        PreLoop,
        Loop,
        PostLoop,
        Finished
    }
}
