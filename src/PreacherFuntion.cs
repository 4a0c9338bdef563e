using UnityEngine;

/// <summary>
/// 事件清除类自定义的委托
/// </summary>
/// <param name="param"></param>
public delegate void PreacherFuntion(object param);
