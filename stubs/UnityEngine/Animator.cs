// Stand-in for the Unity engine's Animator and AnimatorStateInfo: written from the game's calls,
// not from the engine's source. Inert: no state machine runs. It holds the parameters set on it and
// the state last played; it is never in a transition.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
		readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
		readonly HashSet<string> _triggers = new HashSet<string>();
		AnimatorStateInfo _state;

		/// <summary>A hash of the name that is the same in every run (CRC-32 of its UTF-8 bytes).</summary>
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			return (int)(crc ^ 0xFFFFFFFFu);
		}

		public void SetFloat(string name, float value) { _floats[name] = value; }
		public float GetFloat(string name) { return _floats.TryGetValue(name, out float v) ? v : 0f; }
		public void SetBool(string name, bool value) { _bools[name] = value; }
		public bool GetBool(string name) { return _bools.TryGetValue(name, out bool v) && v; }
		/// <summary>Sets the trigger; no state machine runs to take it.</summary>
		public void SetTrigger(string name) { _triggers.Add(name); }

		/// <summary>Records the state as the current one of the base layer ("Base Layer." goes before a bare name).</summary>
		public void Play(string stateName)
		{
			_state = new AnimatorStateInfo(StringToHash(stateName.Contains(".") ? stateName : "Base Layer." + stateName));
		}
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return layerIndex == 0 ? _state : new AnimatorStateInfo(0); }
		public bool IsInTransition(int layerIndex) { return false; }
	}

	public struct AnimatorStateInfo
	{
		internal AnimatorStateInfo(int fullPathHash) { this.fullPathHash = fullPathHash; }
		public int fullPathHash { get; }
	}
}
