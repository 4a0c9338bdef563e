/*
 * Loop modes: NoLoop is 0, so it is the default value.
 */
namespace AudioSynthesis.Bank.Components
{
    public enum LoopModeEnum
    {
        NoLoop,
        OneShot,
        Continuous,
        LoopUntilNoteOff
    }
}
