/*
 * MIDI channel message status values: high nibble set, low four channel bits zero.
 */
namespace AudioSynthesis.Midi
{
    public enum MidiEventTypeEnum
    {
        NoteOff = 0x80,
        NoteOn = 0x90,
        NoteAftertouch = 0xA0,
        Controller = 0xB0,
        ProgramChange = 0xC0,
        ChannelAftertouch = 0xD0,
        PitchBend = 0xE0,
    }
}
