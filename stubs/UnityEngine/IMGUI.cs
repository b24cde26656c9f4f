// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent, Event):
// each frame runs one OnGUI pass per mouse event the host queued, then a Repaint pass that records
// the labels and buttons drawn (Engine.GuiLines) for the host's screen print. A button answers true
// when the host clicked its text.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum EventType { MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, Repaint, Layout, Used }
    [Flags] public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8 }
    public enum FocusType { Passive, Keyboard }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public class Event
    {
        private static readonly Queue<Event> queued = new Queue<Event>();
        public static Event current = new Event { type = EventType.Repaint };

        public EventType type;
        public Vector2 mousePosition;
        public EventModifiers modifiers;
        public KeyCode keyCode;
        public int button;

        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
        public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag; } }

        public void Use() { type = EventType.Used; }

        /// <summary>Host: queues a mouse event (GUI coordinates, y down) for the next frame's OnGUI.</summary>
        public static void Queue(EventType type, Vector2 mousePosition) { queued.Enqueue(new Event { type = type, mousePosition = mousePosition }); }

        internal static List<Event> Take() { List<Event> list = new List<Event>(queued); queued.Clear(); return list; }
    }

    public static class GUIUtility
    {
        private static int nextId;
        public static int hotControl;
        public static int GetControlID(FocusType focus) { return ++nextId; }
        internal static void ResetIds() { nextId = 0; }
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.white;
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
    }

    public class GUIStyle
    {
        public float fixedWidth, fixedHeight;
        public RectOffset margin = new RectOffset();
        public GUIStyleState normal = new GUIStyleState(), active = new GUIStyleState();
        public int fontSize;
        public GUIStyle() { }
    }

    public class GUIContent
    {
        public string text;
        public Texture image;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
    }

    public class GUISkin : Object
    {
        public GUIStyle label = new GUIStyle();
    }

    public class GUILayoutOption { }

    public static class GUI
    {
        private static readonly HashSet<string> clicks = new HashSet<string>();
        private static bool recording;
        public static Color color = Color.white;

        /// <summary>Host: the next button drawn with this text answers true once.</summary>
        public static void Click(string text) { clicks.Add(text); }

        internal static void RunPasses()
        {
            Engine.GuiLines.Clear();
            foreach (Event e in Event.Take()) Pass(e, false);
            // Each queued mouse event gets a single OnGUI pass. Unity also sends a Layout event
            // before each input and Repaint event, and this stub has no Layout pass.
            Pass(new Event { type = EventType.Repaint }, true);
            clicks.Clear();
        }

        private static void Pass(Event e, bool repaint)
        {
            Event.current = e;
            recording = repaint;
            GUIUtility.ResetIds();
            Engine.Broadcast("OnGUI");
            recording = false;
            // Outside OnGUI Unity leaves Event.current null, while here it is a fresh Repaint
            // event.
            Event.current = new Event { type = EventType.Repaint };
        }

        internal static void Record(string line) { if (recording && !string.IsNullOrEmpty(line)) Engine.GuiLines.Add(line); }

        internal static bool Button(string text)
        {
            Record("[" + text + "]");
            // A clicked button answers true only during the Repaint pass, whatever mouse events
            // were queued. Unity's GUI.Button answers true on the MouseUp event over its
            // rectangle.
            if (Event.current.type != EventType.Repaint || !clicks.Contains(text)) return false;
            clicks.Remove(text);
            return true;
        }

        public static void Box(Rect position, string text) { Record(text); }
        public static void Box(Rect position, string text, GUIStyle style) { Record(text); }
        public static void Box(Rect position, GUIContent content, GUIStyle style) { Record(content?.text ?? (content?.image != null ? "texture " + content.image.name : null)); }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Button(content?.text ?? content?.image?.name ?? string.Empty); }
        public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill, true); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DrawTexture(position, image, scaleMode, true); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { if (image != null) Record("texture " + image.name); }
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
    }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { GUI.Record(text); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(text); }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static GUILayoutOption MinWidth(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption MinHeight(float height) { return new GUILayoutOption(); }
    }
}
