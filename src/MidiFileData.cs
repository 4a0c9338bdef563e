using AudioSynthesis.Midi;

/// <summary>
/// MIDI音符数据(MidiPlayer解析谱面得到)
/// </summary>
public class MidiFileData
{
    /// <summary>
    /// 音符时间(毫秒)
    /// </summary>
    public double time;
    /// <summary>
    /// 音符Id
    /// </summary>
    public int noteId;
    /// <summary>
    /// 事件类型  对应MidiEventTypeEnum枚举
    /// </summary>
    public MidiEventTypeEnum command;
    /// <summary>
    /// 速度
    /// </summary>
    public double speed;
    /// <summary>
    /// 力度
    /// </summary>
    public int dynamics;
    /// <summary>
    /// 时值(毫秒)
    /// </summary>
    public double timeValue;

    public MidiFileData() { }

    public MidiFileData(double time, int noteId, MidiEventTypeEnum command, double speed, int dynamics)
    {
        this.time = time;
        this.noteId = noteId;
        this.command = command;
        this.speed = speed;
        this.dynamics = dynamics;
    }
}
