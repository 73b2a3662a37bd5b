/*
 * Draws a smoothed frame time and FPS label in the top-left corner.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour {
    GUIStyle style = new GUIStyle();
    float deltaTime = 0.0f;
    Rect rect;

    // Use this for initialization
    void Start() {
        int w = Screen.width, h = Screen.height;

        style.alignment = TextAnchor.UpperLeft;
        // Font size and label height are 2% of the screen height, using integer division. For
        // example, 1080 * 2 / 100 = 21.
        style.fontSize = h * 2 / 100;
        style.normal.textColor = new Color(0f, 0f, 0.5f, 1.0f);
        rect = new Rect(0, 0, w, h * 2 / 100);
    }

    // Update is called once per frame
    void Update() {
        // Exponential moving average with weight 0.1. Each frame moves the average a tenth of the
        // way toward the latest delta, which damps spikes.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI() {
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }
}
