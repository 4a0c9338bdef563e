/*
 * MIDI system status bytes from 0xF0 to 0xF6, with 0xF4 and 0xF5 unnamed.
 */
namespace AudioSynthesis.Midi
{
    public enum SystemCommonTypeEnum
    {
        SystemExclusive = 0xF0,
        MtcQuarterFrame = 0xF1,
        SongPosition = 0xF2,
        SongSelect = 0xF3,
        TuneRequest = 0xF6,
    }
}
