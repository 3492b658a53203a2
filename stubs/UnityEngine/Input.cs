// Stand-in for the Unity engine (UnityEngine): Input, KeyCode, Event and EventType. Input answers
// what the player fed through EngineHost.PressKey/ClickMouse: down (and held) on the next frame, up
// on the frame after. There are no axes, so GetAxis answers 0.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
		internal static readonly HashSet<int> pendingButtons = new HashSet<int>();
		static HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		static HashSet<int> buttonsDown = new HashSet<int>(), buttonsUp = new HashSet<int>();
		internal static Vector3 mouse;

		internal static void NextFrame()
		{
			keysUp = keysDown;
			keysDown = new HashSet<KeyCode>(pendingKeys);
			pendingKeys.Clear();
			buttonsUp = buttonsDown;
			buttonsDown = new HashSet<int>(pendingButtons);
			pendingButtons.Clear();
		}

		internal static void Clear()
		{
			pendingKeys.Clear();
			pendingButtons.Clear();
			keysDown.Clear();
			keysUp.Clear();
			buttonsDown.Clear();
			buttonsUp.Clear();
			mouse = Vector3.zero;
		}

		public static bool GetKey(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
		public static bool GetMouseButton(int button) { return buttonsDown.Contains(button); }
		public static bool GetMouseButtonDown(int button) { return buttonsDown.Contains(button); }
		public static bool GetMouseButtonUp(int button) { return buttonsUp.Contains(button); }
		public static Vector3 mousePosition { get { return mouse; } }
		public static float GetAxis(string axisName) { return 0f; }
		public static float GetAxisRaw(string axisName) { return 0f; }
	}

	/// <summary>The current GUI event; there is no GUI pass, so there is never one.</summary>
	public sealed class Event
	{
		public static Event current { get { return null; } }
		public KeyCode keyCode { get; }
		public EventType type { get; }
	}

	public enum EventType { KeyDown = 4 }

	public enum KeyCode
	{
		Return = 13,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, D = 100, F = 102, G = 103, H = 104, L = 108, S = 115, W = 119, Z = 122,
		Keypad8 = 264, Keypad9 = 265, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271,
		LeftShift = 304
	}
}
