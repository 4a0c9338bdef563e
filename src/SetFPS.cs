using UnityEngine;

public class SetFPS : MonoBehaviour {
    float deltaTime = 0.0f;
    void Awake()
    {
        // Only the Windows player gets a 200 fps target; other platforms keep Unity's default.
        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            Application.targetFrameRate = 200;
        }
    }

	// Update is called once per frame
	void Update ()
    {
    }
}
