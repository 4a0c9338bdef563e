using UnityEngine;

public class RestInfo  {

    /// <summary>
    /// 类型
    /// </summary>
    public RestType restType;
    /// <summary>
    /// 开始时间
    /// </summary>
    public double beginTime;
    /// <summary>
    /// 坐标
    /// </summary>
    public Vector3 position;
    /// <summary>
    /// 资源路径
    /// </summary>
    public string prefabPath;
    /// <summary>
    /// 基础坐标
    /// </summary>
    public Vector3 basicPos;
    /// <summary>
    /// 基础长度
    /// </summary>
    public float basicLength;

    /// <summary>
    /// The prefab folder depends on the analyser's current resPath, so it is fixed when the rest is
    /// created.
    /// </summary>
    public RestInfo()
    {
        prefabPath = MusicScoreAnalysis.Instance.resPath+"note/rest/";
    }

    public RestInfo(RestType type,float basicPos,double beginTime)
    {
        prefabPath = MusicScoreAnalysis.Instance.resPath+"note/rest/";
        restType = type;
        this.basicPos = new Vector3(basicPos, 0, 0);
        this.beginTime = beginTime;
    }
}
