// Stand-in for the Unity engine (UnityEngine): the immediate-mode GUI, inert: nothing is drawn, no
// control takes focus, and text fields give back the text they were given.
namespace UnityEngine
{
	public class GUIStyle { }

	public class GUISkin : ScriptableObject
	{
		public GUIStyle textField { get; } = new GUIStyle();
	}

	public static class GUI
	{
		/// <summary>No control is edited without a user.</summary>
		public static bool changed { get { return false; } }

		public static void SetNextControlName(string name) { }
		/// <summary>No control has keyboard focus without a user.</summary>
		public static string GetNameOfFocusedControl() { return ""; }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { return text; }
		public static string PasswordField(Rect position, string password, char maskChar, int maxLength, GUIStyle style) { return password; }
	}
}
