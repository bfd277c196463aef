// Stand-in for Unity's TouchScreenKeyboard (engine, not rebuilt): the host types the text and closes or cancels it.
namespace UnityEngine
{
	public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }

	public class TouchScreenKeyboard
	{
		static TouchScreenKeyboard current;
		static string pendingText;
		static bool pendingDone;

		public string text { get; set; }
		// Done takes effect after the typed text has been seen for a frame, as a user types, then closes.
		int doneFrame = -1;
		public bool done { get { return doneFrame >= 0 && Time.frameCount >= doneFrame; } }
		bool canceled;
		public bool wasCanceled { get { return canceled && done; } }
		public bool active { get; set; }
		public TouchScreenKeyboardType type { get; private set; }

		TouchScreenKeyboard(string text, TouchScreenKeyboardType type) { this.text = text ?? ""; this.type = type; active = true; }

		public static TouchScreenKeyboard Open(string text) { return Open(text, TouchScreenKeyboardType.Default); }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection = true,
			bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
		{
			if (current != null) current.active = false;
			current = new TouchScreenKeyboard(text, keyboardType);
			if (pendingText != null) { Apply(pendingText, pendingDone); pendingText = null; }
			return current;
		}

		// What the host typed goes to the open keyboard, or to the next one opened; done closes it.
		internal static void Apply(string text, bool done)
		{
			if (current == null || !current.active) { pendingText = text ?? ""; pendingDone = done; return; }
			current.text = text ?? "";
			if (done) { current.doneFrame = Time.frameCount + 2; current.active = false; }
		}

		internal static void Cancel() { if (IsOpen) { current.canceled = true; Apply(current.text, true); } }

		internal static bool IsOpen { get { return current != null && current.active; } }

		internal static void ResetAll() { current = null; pendingText = null; pendingDone = false; }
	}
}
