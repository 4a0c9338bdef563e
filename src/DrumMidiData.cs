/*
 * Holds one timed MIDI note event as a plain mutable record; the six-argument constructor sets
 * every field except existTime, which stays 0 until assigned, and ToString prints those same six
 * fields.
 */
using AudioSynthesis.Midi;
using UnityEngine;

public class DrumMidiData
{
    public int index;
    /// <summary>
    /// 音符时间
    /// </summary>
    public double time;
    /// <summary>
    /// 事件类型  对应MidiEventTypeEnum枚举
    /// </summary>
    public MidiEventTypeEnum command;
    /// <summary>
    /// 音符Id
    /// </summary>
    public int noteId;
    /// <summary>
    /// 速度
    /// </summary>
    public double speed;
    /// <summary>
    /// 力度
    /// </summary>
    public int dynamics;
    /// <summary>
    /// 存在时间  用于ab，ab钢琴谱使用存在时间p算Y轴
    /// </summary>
    public double existTime;

    public DrumMidiData(int index, double time, int noteId, MidiEventTypeEnum command, double speed, int dynamics)
    {
        this.index = index;
        this.time = time;
        this.command = command;
        this.noteId = noteId;
        this.speed = speed;
        this.dynamics = dynamics;
    }

    /// <summary>
    /// Leaves every field at its default: numbers are 0 and command is the enum's zero value.
    /// </summary>
    public DrumMidiData() { }

    public override string ToString()
    {
        // existTime is not included in this text.
        return "index=" + index + "  time=" + time + "  noteId=" + noteId + "  command=" + command + "  speed=" +
               speed + "  dynamics=" + dynamics;
    }
}
