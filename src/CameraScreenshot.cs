/*
 * Saves PNG screenshots to Application.persistentDataPath on key presses. F2 renders the attached
 * camera off-screen at the configured width and height, while F3 captures the game view through
 * ScreenCapture. The camera is fetched in Start, so this component must sit on a GameObject that
 * has a Camera.
 */
using System;
using System.IO;
using UnityEngine;

public class CameraScreenshot : MonoBehaviour
{
    Camera _camera;

    public int width = 1920;
    public int height = 1080;

    void Start()
    {
        _camera = GetComponent<Camera>();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F2))
        {
            TakeScreenshot();
        }
        else if (Input.GetKeyDown(KeyCode.F3))
        {
            ScreenCapture.CaptureScreenshot(Application.persistentDataPath + "/Screemshot_" + System.DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss") + ".png");
        }
    }

    void TakeScreenshot()
    {
        RenderTexture renderTexture = RenderTexture.GetTemporary(width, height, 64, RenderTextureFormat.ARGB32,
                RenderTextureReadWrite.Default, 1);

        // The camera draws into the temporary texture, not to the screen, so the output size
        // follows width and height rather than the window.
        _camera.targetTexture = renderTexture;
        _camera.Render();

        // ReadPixels copies from the active render texture, so it has to be set before the read.
        RenderTexture.active = renderTexture;

        Texture2D screenShot = new Texture2D(width, height, TextureFormat.ARGB32, false);
        screenShot.filterMode = FilterMode.Bilinear;

        Rect rect = new Rect(0, 0, width, height);
        screenShot.ReadPixels(rect, 0, 0);
        screenShot.Apply();

        byte[] bytes = screenShot.EncodeToPNG();
        string filename = Application.persistentDataPath + "/Screemshot_" + System.DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss") + ".png";
        File.WriteAllBytes(filename, bytes);
        Debug.LogFormat("Screenshot saved to {0}", filename);

        // Undoing all three settings lets the camera draw to the screen again and returns the
        // texture to the temporary pool.
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(renderTexture);
        _camera.targetTexture = null;
    }
}
