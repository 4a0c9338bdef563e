using UnityEngine;

[SerializeField]
public class ConfirmInfo
{
    /// <summary>
    /// 难度值
    /// </summary>
    public int gameNum { get; set; }
    /// <summary>
    /// 等级id
    /// </summary>
    public int gameId { get; set; }
    /// <summary>
    /// 等级名称
    /// </summary>
    public string gameName { get; set; }
    /// <summary>
    /// 进阶条件
    /// </summary>
    public string gameCondition { get; set; }
    /// <summary>
    /// 进阶提示
    /// </summary>
    public string gamePrompt { get; set; }
    /// <summary>
    /// 是否已进阶/进阶唯一标识符
    /// </summary>
    public int gameState { get; set; }


    /// <summary>
    /// Init sets every field: ints to -1 and strings to empty, so no string stays null after a
    /// reset.
    /// </summary>
    public void Init()
    {
        gameNum = -1;
        gameId = -1;
        gameName = string.Empty;
        gameCondition = string.Empty;
        gamePrompt = string.Empty;
        gameState = -1;
    }
}
