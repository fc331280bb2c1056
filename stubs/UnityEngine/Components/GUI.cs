// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUISkin, GUIStyle, GUIContent): keeps styles and colours, draws nothing, no button is ever pressed.
namespace UnityEngine
{
    public class GUIStyleState
    {
        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public string name { get; set; } = "";
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
        public static GUIStyle none { get { return new GUIStyle(); } }
    }

    public sealed class GUISkin : Object
    {
        public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
        public GUIStyle button { get; set; } = new GUIStyle { name = "button" };
    }

    public static class GUI
    {
        static GUISkin s_Skin;
        public static GUISkin skin { get { return s_Skin ?? (s_Skin = new GUISkin { name = "GameSkin" }); } set { s_Skin = value; } }
        public static Color backgroundColor { get; set; } = Color.white;
        public static int depth { get; set; }
        public static void Box(Rect position, string text) { }
        public static bool Button(Rect position, string text) { return false; }
    }
}
