/// <summary>
/// 进入视频教学的方式，VideoWindow 的 markVideo（1 为点击选项进入内置教程）
/// </summary>
public enum VideoMainType
{
    video = 2,          //在线课程进入
    recommend = 3,      //老师培训进入
}
