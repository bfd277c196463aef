// Stand-in for Unity's immediate-mode GUI (engine, not rebuilt): GUI, GUILayout, GUIStyle, Event; drawn text is recorded, host clicks press buttons.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7,
		Layout = 8, DragUpdated = 9, DragPerform = 10, Ignore = 11, Used = 12, ValidateCommand = 13, ExecuteCommand = 14,
		DragExited = 15, ContextClick = 16
	}

	public sealed class Event
	{
		public EventType type;
		public int button;
		public KeyCode keyCode;
		// GUI coordinates: origin top-left, y down.
		public Vector2 mousePosition;

		public static Event current { get; set; }

		public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag; } }

		public void Use() { type = EventType.Used; }

		public override string ToString() { return string.Format("Event:{0} button {1} key {2} at {3}", type, button, keyCode, mousePosition); }
	}

	/// <summary>
	/// The string conversion below makes a fresh style that holds only the name. Unity instead
	/// looks the name up in the current skin and logs an error when there is no skin.
	/// </summary>
	[Serializable]
	public class GUIStyle
	{
		public string name = "";
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public bool wordWrap;

		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { name = other.name; font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; wordWrap = other.wordWrap; }

		// A style named by the skin, such as "box".
		public static implicit operator GUIStyle(string str) { return new GUIStyle { name = str }; }
	}

	public sealed class GUILayoutOption
	{
		internal enum Type { Width }
		internal readonly Type type;
		internal readonly float value;
		internal GUILayoutOption(Type type, float value) { this.type = type; this.value = value; }
	}

	public class GUI
	{
		static readonly List<Event> queued = new List<Event>();
		static readonly List<string> drawn = new List<string>();
		static List<string> pendingClicks = new List<string>();
		static List<string> frameClicks = new List<string>();
		static readonly Stack<string> groups = new Stack<string>();
		static Vector2 lastMouse;

		internal static List<string> Drawn { get { return drawn; } }
		internal static void Queue(Event e) { queued.Add(e); }
		internal static void Click(string text) { pendingClicks.Add(text); }

		// One OnGUI phase: each queued host event, then a Repaint pass that records text and answers clicks.
		internal static void RunFrame(Action invokeOnGUI)
		{
			drawn.Clear();
			// Unity sends a Layout event before each event it delivers. No Layout pass runs here,
			// so OnGUI sees only the queued host events and then one Repaint.
			List<Event> events = new List<Event>(queued);
			queued.Clear();
			frameClicks = pendingClicks;
			pendingClicks = new List<string>();
			try
			{
				foreach (Event e in events)
				{
					if (e.isMouse) lastMouse = e.mousePosition;
					Event.current = e;
					Pass(invokeOnGUI);
				}
				Event.current = new Event { type = EventType.Repaint, mousePosition = lastMouse };
				Pass(invokeOnGUI);
			}
			finally
			{
				frameClicks.Clear();
				Event.current = null;
			}
		}

		static void Pass(Action invokeOnGUI)
		{
			groups.Clear();
			invokeOnGUI();
			if (groups.Count > 0)
			{
				Debug.LogError("GUI Error: You are pushing more GUIClips than you are popping. Make sure they are balanced.");
				groups.Clear();
			}
		}

		internal static void ResetAll()
		{
			queued.Clear();
			drawn.Clear();
			pendingClicks.Clear();
			frameClicks.Clear();
			groups.Clear();
			lastMouse = Vector2.zero;
			Event.current = null;
		}

		static bool Repainting { get { return Event.current != null && Event.current.type == EventType.Repaint; } }

		internal static void Draw(string text)
		{
			if (Repainting) drawn.Add(text ?? "");
		}

		// True once for each host click on a button with this text, in the Repaint pass.
		internal static bool Pressed(string text)
		{
			Draw(text);
			return Repainting && frameClicks.Remove(text ?? "");
		}

		internal static void Push(string group) { groups.Push(group); }
		internal static void Pop(string group)
		{
			if (groups.Count == 0 || groups.Peek() != group)
			{
				Debug.LogError("GUI Error: You are popping more GUIClips than you are pushing. Make sure they are balanced.");
				return;
			}
			groups.Pop();
		}

		public static void Label(Rect position, string text) { Draw(text); }
		public static void Label(Rect position, string text, GUIStyle style) { Draw(text); }
		public static void Box(Rect position, string text) { Draw(text); }
		/// <summary>
		/// Unity reports a press on MouseUp inside the rect. Here the rect is ignored, and a press
		/// comes only from a host click on matching text during Repaint.
		/// </summary>
		public static bool Button(Rect position, string text) { return Pressed(text); }
	}

	public class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(GUILayoutOption.Type.Width, width); }

		public static void Label(string text, params GUILayoutOption[] options) { GUI.Draw(text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Pressed(text); }

		public static void BeginArea(Rect screenRect) { GUI.Push("Area"); }
		public static void EndArea() { GUI.Pop("Area"); }
		public static void BeginHorizontal(params GUILayoutOption[] options) { GUI.Push("Horizontal"); }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { GUI.Push("Horizontal"); }
		public static void EndHorizontal() { GUI.Pop("Horizontal"); }
	}
}
