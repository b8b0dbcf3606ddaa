// Stand-in for the Unity engine's Input (with Touch, TouchPhase, KeyCode, DeviceOrientation):
// written from the game's calls, not from the engine's source. Inert: there is no device. Its state
// is set from outside, by the host's input lines or by a test, through the setters and the Set*
// methods, and the game reads it as the engine's Input. A press or release set between two frames
// is "Down" or "Up" during the next frame only, as the engine reports it.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<int> _buttons = new HashSet<int>();
		static readonly Dictionary<int, int> _buttonDown = new Dictionary<int, int>(), _buttonUp = new Dictionary<int, int>();
		static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();
		static readonly Dictionary<KeyCode, int> _keyDown = new Dictionary<KeyCode, int>();
		static Touch[] _touches = new Touch[0];

		public static Vector3 mousePosition { get; set; }
		public static Vector3 acceleration { get; set; } = new Vector3(0f, 0f, -1f);
		public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.LandscapeLeft;
		public static Touch[] touches { get { return (Touch[])_touches.Clone(); } set { _touches = value == null ? new Touch[0] : (Touch[])value.Clone(); } }
		public static int touchCount { get { return _touches.Length; } }
		public static Touch GetTouch(int index) { return _touches[index]; }

		// The frame that the next step runs: Time.frameCount is counted up at the start of a step.
		static int NextFrame { get { return Time.frameCount + 1; } }

		public static bool GetMouseButton(int button) { return _buttons.Contains(button); }
		public static bool GetMouseButtonDown(int button) { return _buttonDown.TryGetValue(button, out int f) && f == Time.frameCount; }
		public static bool GetMouseButtonUp(int button) { return _buttonUp.TryGetValue(button, out int f) && f == Time.frameCount; }
		/// <summary>Presses (true) or lets go of (false) a mouse button, from outside.</summary>
		public static void SetMouseButton(int button, bool down)
		{
			if (down == _buttons.Contains(button)) return;
			if (down) { _buttons.Add(button); _buttonDown[button] = NextFrame; }
			else { _buttons.Remove(button); _buttonUp[button] = NextFrame; }
		}

		public static bool GetKeyDown(KeyCode key) { return _keyDown.TryGetValue(key, out int f) && f == Time.frameCount; }
		/// <summary>Presses (true) or lets go of (false) a key, from outside.</summary>
		public static void SetKey(KeyCode key, bool down)
		{
			if (down == _keys.Contains(key)) return;
			if (down) { _keys.Add(key); _keyDown[key] = NextFrame; }
			else _keys.Remove(key);
		}

		/// <summary>Lets go of every button, key and touch.</summary>
		public static void ResetInputAxes()
		{
			_buttons.Clear(); _buttonDown.Clear(); _buttonUp.Clear();
			_keys.Clear(); _keyDown.Clear();
			_touches = new Touch[0];
		}
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	/// <summary>The keys the game reads (a letter key's value is its lower-case character).</summary>
	public enum KeyCode { None = 0, Return = 13, X = 'x', Z = 'z' }
}
