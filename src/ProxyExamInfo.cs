/// <summary>
/// Pairs two ExamInfo objects, both created at construction so neither starts null.
/// </summary>
public class ProxyExamInfo
{
    public ExamInfo baseInfo = new ExamInfo();
    public ExamInfo songInfo = new ExamInfo();
}
