/*
 * Keeps a smoothed frame time, moving 10% toward each new frame, and reports whether the frame
 * rate exceeds 20.
 */
using UnityEngine;

public class FPSChecker : MonoBehaviour {

	float deltaTime = 0.0f;

	// Update is called once per frame
	void Update () {
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    public bool hasGoodFPS()
    {
        float fps = 1f / deltaTime;
        AnalyticsHelper.fpsCount(fps);
        return fps > 20f;
    }
}
