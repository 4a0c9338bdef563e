/*
 * Filter kinds: None is 0, so a default value selects None.
 */
namespace AudioSynthesis.Bank.Components
{
    public enum FilterTypeEnum
    {
        None,
        BiquadLowpass,
        BiquadHighpass,
        OnePoleLowpass
    }
}
