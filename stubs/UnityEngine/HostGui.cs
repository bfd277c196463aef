// Host API, GUI part (not Unity's): queue GUI mouse/key events, click GUI buttons by text, read drawn GUI text, type on the on-screen keyboard.
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Host
	{
		// Positions are screen pixels with the origin bottom-left, like Input.mousePosition;
		// Event.mousePosition gets them in GUI coordinates (origin top-left).
		public static void QueueGuiMouseDown(Vector2 screenPos, int button) { QueueGuiMouse(EventType.MouseDown, screenPos, button); }
		public static void QueueGuiMouseUp(Vector2 screenPos, int button) { QueueGuiMouse(EventType.MouseUp, screenPos, button); }
		public static void QueueGuiMouseDrag(Vector2 screenPos, int button) { QueueGuiMouse(EventType.MouseDrag, screenPos, button); }
		public static void QueueGuiKeyDown(KeyCode key) { GUI.Queue(new Event { type = EventType.KeyDown, keyCode = key }); }
		public static void QueueGuiKeyUp(KeyCode key) { GUI.Queue(new Event { type = EventType.KeyUp, keyCode = key }); }

		static void QueueGuiMouse(EventType type, Vector2 screenPos, int button)
		{
			GUI.Queue(new Event { type = type, button = button, mousePosition = new Vector2(screenPos.x, Screen.height - screenPos.y) });
		}

		// Clicks the first GUI.Button/GUILayout.Button with this text drawn in the next OnGUI phase; unused clicks lapse after it.
		public static void ClickGuiButton(string text) { GUI.Click(text); }

		// Text drawn by GUI/GUILayout labels, buttons and boxes in the last OnGUI phase, in drawing order.
		public static List<string> GuiText { get { return new List<string>(GUI.Drawn); } }

		// Sets the on-screen keyboard's text (the open one, else the next opened); done closes it.
		public static void SetKeyboardText(string text, bool done) { TouchScreenKeyboard.Apply(text, done); }

		// Cancels the open on-screen keyboard (the back key): done and wasCanceled, the typed text kept.
		public static void CancelKeyboard() { TouchScreenKeyboard.Cancel(); }

		public static bool KeyboardOpen { get { return TouchScreenKeyboard.IsOpen; } }
	}
}
