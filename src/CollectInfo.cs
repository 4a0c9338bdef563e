/*
 * Serializable entry in a collection tree, where upLevelId points to the parent folder and type
 * tells folders from files.
 */
using UnityEngine;
using System;

[Serializable]
public class CollectInfo
{
    public int state;
    public string songName;
    /// <summary>
    /// 上一级的类型id
    /// </summary>
    public int upLevelId;
    public int songId;
    public string songKey;
    /// <summary>
    /// 这条数据是文件夹还是文件
    /// </summary>
    public int type;
}
