/*
 * Shows a frame-rate counter on screen, averaging frames over real-time intervals, and has helpers
 * that tween a transform back and forth on one axis.
 */
using DG.Tweening;
using UnityEngine;

public class NewBehaviourScript : MonoBehaviour
{
    private Transform m_trans;
    private float m_time = 0.5f;
    public float f_UpdateInterval = 0.5f;
    /// <summary>
    /// Real time at which the current measuring interval began.
    /// </summary>
    private float f_LastInterval;
    private int i_Frames = 0;
    private float f_Fps;

    // Start is called before the first frame update
    void Start()
    {
        // Starts the first interval now, so Update measures from the first frame.
        f_LastInterval = Time.realtimeSinceStartup;
        i_Frames = 0; 
    }

    private void MyPingPongY(float from, float to, float moveTime)
    {
        // On completion the method calls itself with from and to swapped, so the transform moves
        // back and forth until the tween is killed.
        m_trans.DOLocalMoveY(to, moveTime).SetEase(Ease.Linear).OnComplete(delegate ()
            {
                MyPingPongY(to, from, moveTime);
            });
    }

    private void MyPingPongX(float from, float to, float moveTime)
    {
        m_trans.DOLocalMoveX(to, moveTime).SetEase(Ease.Linear).OnComplete(delegate ()
        {
            MyPingPongX(to, from, moveTime);
        });
       
    }

    private void OnGUI()
    {
        GUIStyle fontStyle = new GUIStyle();
        //背景填充为空   
        fontStyle.normal.background = null;
        //设置字体颜色   
        fontStyle.normal.textColor = new Color(1, 0, 0);
        //字体大小   
        fontStyle.fontSize = 40;
        //输出信息   
        GUI.Label(new Rect(0, 100, 600, 600), "FPS:" + f_Fps.ToString("f2"),fontStyle);
    }

    // Update is called once per frame
    void Update()
    {
        i_Frames++;
        if (Time.realtimeSinceStartup > f_LastInterval + f_UpdateInterval)
        {
            // E.g. 30 frames over 0.51 s gives about 58.8; an interval closes only after more than
            // f_UpdateInterval real seconds.
            f_Fps = i_Frames / (Time.realtimeSinceStartup - f_LastInterval);
            i_Frames = 0;
            f_LastInterval = Time.realtimeSinceStartup;
        }
    }
}
