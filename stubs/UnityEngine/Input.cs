// Stand-in for the Unity engine: mouse, wheel and keys. The driver (host program or test) sets the state with
// SetMouse/SetButton/SetKey/SetWheel before a frame; Down and Up hold only in the frame where the change shows.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		LeftControl = 306,
	}

	public static class Input
	{
		private static readonly bool[] held = new bool[3], prev = new bool[3], frameHeld = new bool[3];
		private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), prevKeys = new HashSet<KeyCode>(), frameKeys = new HashSet<KeyCode>();
		private static float wheel, frameWheel;

		// Pixels from the bottom-left corner of the screen, as in the engine.
		public static Vector3 mousePosition;

		internal static void Reset()
		{
			Array.Clear(held, 0, 3); Array.Clear(prev, 0, 3); Array.Clear(frameHeld, 0, 3);
			keys.Clear(); prevKeys.Clear(); frameKeys.Clear();
			wheel = frameWheel = 0f;
			mousePosition = Vector3.zero;
		}

		public static void SetMouse(float x, float y) { mousePosition = new Vector3(x, y, 0f); }
		public static void SetButton(int button, bool down) { held[button] = down; }
		public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
		public static void SetWheel(float delta) { wheel = delta; }

		internal static void BeginFrame()
		{
			Array.Copy(held, frameHeld, 3);
			frameKeys.Clear();
			frameKeys.UnionWith(keys);
			frameWheel = wheel;
			wheel = 0f;
		}

		internal static void EndFrame()
		{
			Array.Copy(frameHeld, prev, 3);
			prevKeys.Clear();
			prevKeys.UnionWith(frameKeys);
		}

		public static bool GetMouseButton(int button) { return frameHeld[button]; }
		public static bool GetMouseButtonDown(int button) { return frameHeld[button] && !prev[button]; }
		public static bool GetMouseButtonUp(int button) { return !frameHeld[button] && prev[button]; }

		public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? frameWheel : 0f; }

		public static bool GetKey(KeyCode key) { return frameKeys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return frameKeys.Contains(key) && !prevKeys.Contains(key); }

		// Key names as the engine writes them: "0" to "9" are the number row, others the KeyCode's name.
		public static bool GetKey(string name) { return GetKey(KeyOf(name)); }

		public static KeyCode KeyOf(string name)
		{
			if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
			return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
		}
	}
}
