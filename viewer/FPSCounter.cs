/*
 * Only while RendererSettings.Instance.IsTesterMode is true, Update keeps a smoothed frame time
 * and OnGUI draws it in green with the frame rate and VDCamera.Resolution.
 */
using UnityEngine;

using VDConstants;
/// <summary>
/// Displays the frame rate.
/// </summary>
public class FPSCounter : MonoBehaviour
{
    /// <summary>
    /// Gets the current frame rate.
    /// </summary>
    public float FPS { get; private set; }
    
    public float sizeFont = 20;

    public float deltaTime = 0.0f;
    float _msec;


    void Update()
    {
        if (RendererSettings.Instance.IsTesterMode)
        {
            // Each frame moves deltaTime a tenth of the way toward the latest frame time: 0.020
            // with a 0.030 frame gives 0.021 s, shown as 21.0 ms (48 fps).
            deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
            _msec = deltaTime * 1000.0f;
            FPS = 1.0f / deltaTime;
        }
    }
    void OnGUI()
    {
        if (RendererSettings.Instance.IsTesterMode)
        {
            int w = Screen.width;
            int h = Screen.height;

            GUIStyle style = new GUIStyle();

            // A full-width band that starts at mid-screen and is one font size high.
            Rect rect = new Rect(0, h / 2, w, sizeFont);
            style.alignment = TextAnchor.UpperLeft;
            style.fontSize = (int)sizeFont;
            style.normal.textColor = Color.green;

            string text = string.Format("{0:0.0} ms ({1:0.} fps) | Screen Resolution: {2}x{3}", _msec, FPS, VDCamera.Resolution.x, VDCamera.Resolution.y);
            GUI.Label(rect, text, style);
        }
    }
}
