namespace GameData
{
    /// <summary>
    /// 训练模式，值与 LGameMode 相同，写入 currentSongInfo.studyType
    /// </summary>
    public enum TrainType
    {
        Foretaste = 1,  //体验模式
        Promotion = 2,  //闯关模式
        Drum = 3,       //鼓手模式
    }

    /// <summary>
    /// 分享曲库的记录类别，与 ShareLibraryWindow.CreatSongPrefab 的 type 相同（1 为公共）
    /// </summary>
    public enum RecordType
    {
        Self = 2,       //我的
    }
}
