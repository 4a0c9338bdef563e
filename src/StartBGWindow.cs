/*
 * Shows the Logo child on Android and iPhone players and Logo1 on every other platform, once at
 * wake.
 */
using UnityEngine;

public class StartBGWindow : BaseUIWindow
{
    void Awake()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            transform.Find("Logo").gameObject.Show();
        }
        else
        {
            transform.Find("Logo1").gameObject.Show();
        }
    }
}
