/*
 * Smooths the frame time each frame and draws it every GUI pass as milliseconds and frames per
 * second, in white, at the top-left of the screen.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour {
    float deltaTime = 0.0f;

	void Update () {
		// Exponential moving average: each frame moves the estimate 10% of the way toward the
		// latest frame time, and the unscaled time ignores Time.timeScale.
		deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
	}

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        // Label height and font size are both 2% of screen height with integer division, so a
        // 1080-pixel screen gives 21.
        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 100;
        style.normal.textColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }
}
