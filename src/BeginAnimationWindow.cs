/*
 * Shows the Logo child when the window wakes; Update does nothing.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BeginAnimationWindow : BaseUIWindow
{
    void Awake()
    {
        transform.Find("Logo").gameObject.Show();
    }


    void Update()
    {

    }
}
