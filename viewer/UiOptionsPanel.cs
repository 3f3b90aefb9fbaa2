/*
 * Draws a tester-only options panel that slides in from the left and switches renderer drawing
 * flags. Awake scales sizes against the base resolution in Constants. Start builds the closed and
 * open rectangles and copies the current flags into the toggle array. OnGUI advances the slide by
 * state and draws the panel, and TooglePanel reverses the direction. DrawToogleBoxes writes each
 * toggle straight back to RendererSettings. Nothing is drawn or toggled unless RendererSettings
 * reports tester mode.
 */
using UnityEngine;
using VDConstants;

public class UiOptionsPanel : MonoBehaviour
{

    #region TogglePanelGesturePanels

    /// <summary>
    /// Open and Close are resting states; Openning and Closing are slides that OnGUI advances each
    /// frame until they reach a resting state.
    /// </summary>
    public enum PanelState
    {
        Open,
        Openning,
        Close,
        Closing,
    }

    private PanelState _panelState;
    private float _screenWidthRatio;
    private float _screenHeightRatio;

    #region ScrollView

    private float _SCROLLVIEW_LEFT;
    private float _SCROLLVIEW_TOP;
    private Rect _scrollViewPosition;
    /// <summary>
    /// Target for the open panel; the closed panel has the same size but sits one screen width to
    /// the left, fully off screen.
    /// </summary>
    private Rect _scrollViewPositionOpen;
    /// <summary>
    /// Kept equal to the panel rectangle, with only x updated alongside it, so the content is never
    /// larger than the view and nothing scrolls.
    /// </summary>
    private Rect _scrollViewScrollRect;
    private Vector2 _scrollViewScrollPosition;
    public GUIStyle scrollViewStyle;
    #endregion
    #region Toogle

    private float _TOOGLE_WIDTH;
    private float _TOOGLE_HEIGHT;
    /// <summary>
    /// These margins are fixed pixels, while the toggle size is scaled by the screen ratio.
    /// </summary>
    private readonly float _TOOGLE_MARGIN_LEFT = 10;
    private readonly float _TOOGLE_MARGIN_TOP = 35;

    private Rect _toogleRect;

    private string _toogleRootText;
    private bool[] _toogleValues;
    private string[] _toogleText;

    public GUIStyle _toogleStyle;
    public GUIStyle _labelStyle;
    #endregion
    #endregion
    #region Awake

    // The screen size is read in Awake, as the engine allows no engine calls while it constructs
    // the component.
    void Awake()
    {
        _panelState = PanelState.Close;
        // Ratio of the screen to the base size; a screen twice the base width gives 2, doubling
        // widths and font sizes.
        _screenWidthRatio = ((float)Screen.width / Constants.ScreenWidthBase);
        _screenHeightRatio = ((float)Screen.height / Constants.ScreenHeightBase);
        // Toggles are square and track screen height: a height ratio of 1.5 gives 30 by 30.
        _TOOGLE_HEIGHT = 20 * _screenHeightRatio;
        _TOOGLE_WIDTH = _TOOGLE_HEIGHT;
        _SCROLLVIEW_TOP = 80 * _screenHeightRatio ;
        _SCROLLVIEW_LEFT = 20 * _screenWidthRatio;
    }
    #endregion
    #region MonoBehaviour
    void Start()
    {
        // The width leaves the scaled margin on both sides, e.g. a margin of 20 on a 1280-pixel
        // screen gives 1240.
        _scrollViewPosition = new Rect(-Screen.width, _SCROLLVIEW_TOP, Screen.width - _SCROLLVIEW_LEFT * 2, Screen.height - _SCROLLVIEW_TOP);
        _scrollViewPositionOpen = new Rect(_SCROLLVIEW_LEFT, _SCROLLVIEW_TOP, Screen.width - _SCROLLVIEW_LEFT * 2, Screen.height - _SCROLLVIEW_TOP);
        _scrollViewScrollRect = _scrollViewPosition;
        _scrollViewScrollPosition = Vector2.zero;

        _toogleRootText = "Use renderer option";
        // Five entries matched by index to _toogleText and to the flags in the if chains here and
        // in DrawToogleBoxes; reordering one means reordering all three.
        _toogleValues = new bool[5];
        _toogleText = new string[]{ "Draw floor texture",
            "Draw floor",
            "Draw blocks",
            "Draw wireframes",
            "Draw blocks text"};

        for (int i = 0; i < _toogleValues.Length; i++)
        {
            #region Render options intialisations

            if (i == 0)
            {
                _toogleValues[i] = RendererSettings.Instance.DrawFloorTexture;
            }
            else if (i == 1)
            {
                _toogleValues[i] = RendererSettings.Instance.DrawFloor;
            }
            else if (i == 2)
            {
                _toogleValues[i] = RendererSettings.Instance.DrawBlocks;
            }
            else if (i == 3)
            {
                _toogleValues[i] = RendererSettings.Instance.DrawWireframes;
            }
            else if (i == 4)
            {
                _toogleValues[i] = RendererSettings.Instance.DrawBlocksText;
            }
            #endregion
        }
        // Font size, text offset and top margin scale by the width ratio so text keeps its
        // proportion on wider screens.
        _toogleStyle.fontSize = (int)(_toogleStyle.fontSize * _screenWidthRatio);
        _toogleStyle.contentOffset =_toogleStyle.contentOffset*_screenWidthRatio ;
        _toogleStyle.margin.top = (int)(_toogleStyle.margin.top * _screenWidthRatio);
        _labelStyle.fontSize = (int)(_labelStyle.fontSize * _screenWidthRatio);
    }

    void OnGUI()
    {
        if (RendererSettings.Instance.IsTesterMode)
        {
            switch (_panelState)
            {
                case PanelState.Close:
                    break;
                case PanelState.Closing:
                    // Once a step carries the panel to or past -Screen.width, the next frame snaps
                    // it to that edge and settles in Close.
                    if (_scrollViewPosition.x <= -Screen.width)
                    {
                        _scrollViewPosition.x = -Screen.width;
                        _scrollViewScrollRect.x = _scrollViewPosition.x;
                        _panelState = PanelState.Close;
                    }
                    else
                    {
                        // Moves 600 pixels a second regardless of frame rate, about 10 pixels a
                        // frame at 60 frames a second.
                        _scrollViewPosition.x -= Time.deltaTime * 600;
                        _scrollViewScrollRect.x = _scrollViewPosition.x;
                    }
                    DrawUIOptionPanel();
                    break;
                case PanelState.Open:
                    DrawUIOptionPanel();

                    break;
                case PanelState.Openning:
                    // Mirrors Closing: after a step reaches or passes the open x, the next frame
                    // snaps to it and settles in Open.
                    if (_scrollViewPosition.x >= _scrollViewPositionOpen.x)
                    {
                        _scrollViewPosition.x = _scrollViewPositionOpen.x;
                        _scrollViewScrollRect.x = _scrollViewPosition.x;
                        _panelState = PanelState.Open;
                    }
                    else
                    {
                        _scrollViewPosition.x += Time.deltaTime * 600;
                        _scrollViewScrollRect.x = _scrollViewPosition.x;
                    }
                    DrawUIOptionPanel();
                    break;
                default:
                    break;
            }
        }
    }
    #endregion
    #region Drawing

    private void DrawUIOptionPanel()
    {
        // BeginScrollView and BeginGroup must be closed by EndGroup and EndScrollView in reverse
        // order within the same OnGUI call.
        _scrollViewScrollPosition = GUI.BeginScrollView(_scrollViewPosition, _scrollViewScrollPosition, _scrollViewScrollRect);
        GUI.BeginGroup(_scrollViewScrollRect, scrollViewStyle);

        // Rendering
        DrawToogleBoxes();

        GUI.EndGroup();
        GUI.EndScrollView();
    }

    private void DrawToogleBoxes()
    {
        // Positions are the content rectangle's top-left corner plus fixed margins.
        _toogleRect = new Rect(_scrollViewScrollRect.xMin + _TOOGLE_MARGIN_LEFT, _scrollViewScrollRect.yMin + _TOOGLE_MARGIN_TOP, _TOOGLE_WIDTH, _TOOGLE_HEIGHT);
        // The option rows are drawn only while this root toggle is on; when it is off the flags
        // keep their last values.
        RendererSettings.Instance.UseRendererOptions = GUI.Toggle(_toogleRect, RendererSettings.Instance.UseRendererOptions, _toogleRootText, _toogleStyle);
        if (RendererSettings.Instance.UseRendererOptions)
        {
            for (int i = 0; i < _toogleValues.Length; i++)
            {
                // Each row sits one toggle height plus 35 lower: with 30-pixel toggles the rows
                // start 65, 130, 195 and so on below the root toggle's top.
                _toogleRect = new Rect(_toogleRect.xMin, _scrollViewScrollRect.yMin + _TOOGLE_MARGIN_TOP + (i + 1) * (_toogleRect.height + _TOOGLE_MARGIN_TOP), _toogleRect.width, _toogleRect.height);
                _toogleValues[i] = GUI.Toggle(_toogleRect, _toogleValues[i], _toogleText[i], _toogleStyle);
                if (i == 0)
                {
                    RendererSettings.Instance.DrawFloorTexture = _toogleValues[i];
                }
                else if (i == 1)
                {
                    RendererSettings.Instance.DrawFloor = _toogleValues[i];
                }
                else if (i == 2)
                {
                    RendererSettings.Instance.DrawBlocks = _toogleValues[i];
                }
                else if (i == 3)
                {
                    RendererSettings.Instance.DrawWireframes = _toogleValues[i];
                }
                else if (i == 4)
                {
                    RendererSettings.Instance.DrawBlocksText = _toogleValues[i];
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Reversing mid-slide is allowed: a Closing panel turns to Openning from where it is, and the
    /// reverse. IsUiSettingIsDisplay follows the requested direction at once, before the slide
    /// ends.
    /// </summary>
    public void TooglePanel()
    {
        if (RendererSettings.Instance.IsTesterMode)
        {
            switch (_panelState)
            {
                case PanelState.Close:
                case PanelState.Closing:
                    _panelState = PanelState.Openning;
                    RendererSettings.Instance.IsUiSettingIsDisplay = true;
                    break;
                case PanelState.Open:
                case PanelState.Openning:
                    _panelState = PanelState.Closing;
                    RendererSettings.Instance.IsUiSettingIsDisplay = false;
                    break;
                default:
                    break;
            }
        }
    }
}
