/*
 * Test window: Awake sets a normal, fully transparent UI type and looks up the children named 1
 * and 3. RegistTestFuction unpacks a message array and logs its contents as errors.
 */
using UnityEngine;
using UnityEngine.Networking;
using LitJson;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Security.Cryptography;
using DG.Tweening;

/// <summary>
///  窗体模式：Normal
///  窗体透明系数：完全透明
///  窗体类型：Normal
/// </summary>
public class DemoWindow : BaseUIWindow
{
    public DemoWindow()
    {
    }

    void Awake()
    {
        CurrentUIType.uiWindowType = UIWindowType.Normal;
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
        CurrentUIType.uiFormLucencyType = UIWindowLucenyType.Lucency;
        Image aa = transform.Find("1").GetComponent<Image>();
        Image b = transform.Find("3").GetComponent<Image>();
    }

    void Start()
    {
    }

    public void RegistTestFuction(object[] obj)
    {
        // Element 0 must be a string, element 1 a List<string> and element 2 a boxed int, or the
        // casts throw.
        TestFuction((string)obj[0], (List<string>)obj[1], (int)obj[2]);
    }


    void TestFuction(string obj, List<string> obj2, int obj3)
    {
        //测试
        Debug.LogError(obj);
        for (int i = 0; i < obj2.Count; i++)
        {
            Debug.LogError(obj2[i]);
        }
        Debug.LogError(obj3);
    }

    void Update()
    {
    }
}
