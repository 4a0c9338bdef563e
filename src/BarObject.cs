/*
 * Drives one bar marker. Init stores the bar data and mode, fixes the end point and turns the
 * index into three texture digits. ShowMidiObj or ABDanShow then adds the marker to a shared list,
 * places it and tweens the root toward the end point, and BarObj_End removes and destroys it when
 * the tween finishes. Init must run before either show call.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityMidi;

public class BarObject : MonoBehaviour
{
    Transform _Root;    //Fish根节点
    public BarInfo barInfo; //用来形成delta轴，判断是否要显示的barinfo     
    public EGameMode _GameMode;
    Vector3 end_position;
    Vector3 startPos;   //用于判读什么时间显示Fish运动的开始的位置
    //用于在程序中随时调用其特定变换等属性
    //初始化闪轨
    public void Init(Transform root, BarInfo data, EGameMode mode)
    {
        _Root = root;
        barInfo = data;
        _GameMode = mode;
        // _GameMode must already be set here, because CalculationEnd switches on it.
        end_position = CalculationEnd();
        startPos = transform.parent.position;
        // The index is split into decimal digits, for example 372 gives 3, 7 and 2, which become
        // texture offsets 0.3, 0.7 and 0.2 on children 2, 1 and 0.
        int position_Index = data.index / 100;
        int tail_Index = (data.index - position_Index * 100) / 10;
        int middle_Index = data.index % 10;
        _Root.localPosition = Vector3.zero;
        root.localScale = Vector3.one * 0.18f;
        root.GetChild(0).GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.1f * middle_Index, 0);
        root.GetChild(1).GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.1f * tail_Index, 0);
        root.GetChild(2).GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.1f * position_Index, 0);
    }



    //计算动画的终点
    Vector3 CalculationEnd()
    {
        Vector3 end = new Vector3();
        switch (_GameMode)
        {
            case EGameMode.FruitMode:
            case EGameMode.AnimalMode:
                //原点
                //转换坐标系的加法
                end = new Vector3(MIDIGlobalSetting.MidiObj_EndPos[4].position.x, MIDIGlobalSetting.MidiObj_EndPos[4].position.y + 0.04f, MIDIGlobalSetting.MidiObj_EndPos[4].position.z);
                break;
        }
        // Modes other than these two get the zero vector.
        return end;
    }


    //动画的效果
    void MidiObj_Move()
    {
        //末态时间-始态时间
        float time = (float)(barInfo.beginTime / 1000d - MidiPlayer.GetInstance().CurrentTime / 1000f);
        // A linear tween over the seconds left until beginTime makes the root reach the end point
        // at the bar's begin time.
        _Root.DOMove(end_position, time)
            .SetUpdate(UpdateType.Fixed)
            .SetEase(Ease.Linear)
            .OnComplete(BarObj_End);
    }


    void BarObj_End()
    {
        // Both lists are cleared, since the marker may have been added to either one.
        MIDIGlobalSetting.List_ABShowBarLineObj.Remove(this);
        MIDIGlobalSetting.List_ShowBarLineObj.Remove(this);
        Destroy(gameObject);
    }

    public void ShowMidiObj()
    {
        MIDIGlobalSetting.List_ShowBarLineObj.Add(this);
        SetFruitStartPos();
        _Root.gameObject.SetActive(true);
        MidiObj_Move();
    }

    public void ABDanShow()
    {
        MIDIGlobalSetting.List_ABShowBarLineObj.Add(this);
        SetFruitStartPos();
        _Root.gameObject.SetActive(true);
        MidiObj_Move();
    }

    /// <summary>
    /// 时间让线move越过moveTime时，说明本来就显示了一半，继续播放MidiObj_Move方法，直接在一半的位置开始移动
    /// 不然会出现时间误差
    /// </summary>
    void SetFruitStartPos()
    {
        switch (_GameMode)
        {
            case EGameMode.FruitMode:
            case EGameMode.AnimalMode:
                // With Fruit_MoveTime at 2 and 500 ms left, delta is 0.25 and the root starts
                // three quarters of the way from startPos.
                if ((barInfo.beginTime - ResPath.lastTime) / 1000d <= ResPath.Fruit_MoveTime)
                {
                    Vector3 speed = end_position - startPos;
                    float delta = (float)(barInfo.beginTime - ResPath.lastTime) / 1000f / ResPath.Fruit_MoveTime;
                    _Root.position = end_position - delta * speed;
                }
                break;
        }
    }
}
