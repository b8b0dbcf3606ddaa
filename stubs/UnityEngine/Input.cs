// Stand-in for the Unity engine's Input (with Touch, TouchPhase, KeyCode, DeviceOrientation):
// written from the game's calls, not from the engine's source. Inert: there is no device. Its state
// is set from outside, by the host's input lines or by a test, through the setters and the Set*
// methods, and the game reads it as the engine's Input. A press or release set between two frames
// is "Down" or "Up" during the next frame only, as the engine reports it. A finger on the screen is
// the first touch and, as a device also reports it, the mouse: its position and button 0.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<int> _buttons = new HashSet<int>();
		static readonly Dictionary<int, int> _buttonDown = new Dictionary<int, int>(), _buttonUp = new Dictionary<int, int>();
		static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();
		static readonly Dictionary<KeyCode, int> _keyDown = new Dictionary<KeyCode, int>();
		static bool _finger;
		static Vector2 _fingerPos, _fingerDelta;
		static int _fingerBegan = -1, _fingerMoved = -1, _fingerEnded = -1;

		public static Vector3 mousePosition { get; set; }
		public static Vector3 acceleration { get; set; } = new Vector3(0f, 0f, -1f);
		public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.LandscapeLeft;
		/// <summary>The finger while it is down, and in the frame that it is lifted (Ended).</summary>
		public static Touch[] touches
		{
			get
			{
				int f = Time.frameCount;
				if (!_finger && _fingerEnded != f) return new Touch[0];
				TouchPhase phase = !_finger ? TouchPhase.Ended : _fingerBegan == f ? TouchPhase.Began : _fingerMoved == f ? TouchPhase.Moved : TouchPhase.Stationary;
				return new[] { new Touch { position = _fingerPos, deltaPosition = phase == TouchPhase.Moved ? _fingerDelta : Vector2.zero, phase = phase } };
			}
		}
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		/// <summary>Puts the finger down at pos, or moves it there while it is down, from outside.</summary>
		public static void SetFinger(Vector2 pos)
		{
			if (!_finger) { _finger = true; _fingerBegan = NextFrame; }
			else { _fingerDelta = pos - _fingerPos; _fingerMoved = NextFrame; }
			_fingerPos = pos;
			mousePosition = pos;
			SetMouseButton(0, true);
		}
		/// <summary>Lifts the finger, from outside.</summary>
		public static void LiftFinger()
		{
			if (!_finger) return;
			_finger = false;
			_fingerEnded = NextFrame;
			SetMouseButton(0, false);
		}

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
			_finger = false; _fingerEnded = -1;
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
