/*
 * Holds the renderer's display switches in one lazily created instance shared across the viewer;
 * UiOptionsPanel reads these and writes the drawing flags from its toggles.
 */
using UnityEngine;

public class RendererSettings
{
    private RendererSettings()
    {
        SetDefaultOptions();
    }

    private static RendererSettings _instance = null;
    private static volatile object syncLock = new object();

    public bool IsTesterMode { get; set; }
    public bool IsUiSettingIsDisplay { get; set; }
    public bool UseRendererOptions { get; set; }
    public bool DrawFloor { get; set; }
    public bool DrawBlocks { get; set; }
    public bool DrawWireframes { get; set; }
    public bool DrawFloorTexture { get; set; }
    public bool DrawBlocksText { get; set; }

    public static RendererSettings Instance
    {
        get
        {
            if (_instance == null)
            {
                // The outer test skips the lock once the instance exists, and the inner test keeps
                // two threads that both passed the outer test from each creating one.
                lock (syncLock)
                {
                    if (_instance == null)
                    {
                        _instance = new RendererSettings();
                    }
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Every drawing switch starts on, the options panel hidden, option use off and tester mode on.
    /// </summary>
    public void SetDefaultOptions()
    {
        IsUiSettingIsDisplay = false;
        UseRendererOptions = false;
        DrawBlocks = true;
        DrawFloor = true;
        DrawFloorTexture = true;
        DrawWireframes = true;
        DrawBlocksText = true;
        IsTesterMode = true;
    }
    public enum RendererOptions {
        DrawBlocks,
        DrawFloors,
        DrawFloorsTexture,
        DrawWireframes,
    }
}
