// Engine stand-in (not the engine): immediate-mode GUI that draws nothing. A toggle flips when
// this frame's mouse release falls inside its rect, with group and scroll view offsets applied
// and y counted from the top of the screen.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public int fontSize;
        public Vector2 contentOffset;
        public RectOffset margin = new RectOffset();
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        private static readonly Stack<Vector2> _offsets = new Stack<Vector2>();

        internal static void BeginFrame() { _offsets.Clear(); }

        private static Vector2 Offset { get { return _offsets.Count == 0 ? Vector2.zero : _offsets.Peek(); } }

        public static bool Toggle(Rect position, bool value, string text, GUIStyle style)
        {
            if (!Input.GetMouseButtonUp(0)) return value;
            var click = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y) - Offset;
            return position.Contains(click) ? !value : value;
        }

        public static void Label(Rect position, string text, GUIStyle style) { }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            _offsets.Push(Offset + new Vector2(position.x, position.y) - scrollPosition);
            return scrollPosition;
        }

        public static void EndScrollView() { _offsets.Pop(); }

        public static void BeginGroup(Rect position, GUIStyle style) { _offsets.Push(Offset + new Vector2(position.x, position.y)); }

        public static void EndGroup() { _offsets.Pop(); }
    }
}
