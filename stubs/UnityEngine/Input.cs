// Stand-in for the Unity engine's input, screen and immediate-mode GUI. Input is set by the host;
// the GUI renders nothing and records what each frame draws as the frame's screen.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { A, D, S, W, Space, Escape }

    public struct Touch
    {
        // Counted from the screen's bottom left.
        public Vector2 position;
    }

    public class Gyroscope
    {
        public bool enabled;
        public Quaternion attitude = Quaternion.identity;
    }

    public static class Input
    {
        public static HashSet<KeyCode> held = new(), down = new();
        public static Touch[] touches = new Touch[0];
        public static Gyroscope gyro = new();

        public static int touchCount => touches.Length;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public static class Screen
    {
        public static int width, height, sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum TextAnchor { UpperLeft, MiddleCenter }

    public enum ScaleMode { ScaleToFit }

    public class GUIStyle
    {
        public int fontSize;
        public TextAnchor alignment;
    }

    public class GUISkin
    {
        public GUIStyle button = new(), textField = new(), label = new(), box = new();
    }

    public static class GUI
    {
        public static GUISkin skin = new();
        public static List<(string kind, Rect rect, string text)> screen = new();
        // The host's click for this frame, in GUI coordinates, and the text it types there.
        public static Vector2? click;
        public static string typed;

        static bool Clicked(Rect r) => click is Vector2 p && r.Contains(p);

        public static void Label(Rect r, string text) => screen.Add(("Label", r, text));
        public static void Label(Rect r, string text, GUIStyle style) => Label(r, text);
        public static void Box(Rect r, string text) => screen.Add(("Box", r, text));
        public static void DrawTexture(Rect r, Texture texture, ScaleMode mode) => screen.Add(("Texture", r, texture.name));

        public static bool Button(Rect r, string text)
        {
            screen.Add(("Button", r, text));
            return Clicked(r);
        }

        public static string TextField(Rect r, string text)
        {
            screen.Add(("TextField", r, text));
            return Clicked(r) && typed != null ? typed : text;
        }
    }
}
