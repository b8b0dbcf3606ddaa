// Stand-in for the Unity engine's legacy animation (Animation, AnimationState, AnimationClip,
// AnimationCurve, AnimationEvent): written from the game's calls, not from the engine's source.
// Inert: nothing moves and no animation event is sent. Animation records which clip plays and since
// when; it counts as playing for the clip's length. The art is blank, so a clip asked for by a name
// that the Animation does not hold is a blank clip of that name (length 0).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		readonly List<AnimationState> _states = new List<AnimationState>();
		public AnimationClip clip;
		public bool playAutomatically = true;

		AnimationState State(string name)
		{
			AnimationState s = _states.Find(x => x.name == name);
			if (s == null)
			{
				s = new AnimationState(clip != null && clip.name == name ? clip : new AnimationClip { name = name }, name);
				_states.Add(s);
			}
			return s;
		}

		public AnimationState this[string name] { get { return State(name); } }
		public AnimationClip GetClip(string name) { return State(name).clip; }
		public void AddClip(AnimationClip clip, string newName)
		{
			_states.RemoveAll(s => s.name == newName);
			_states.Add(new AnimationState(clip, newName));
		}

		public bool isPlaying { get { return _states.Exists(s => s.playing && s.time < s.length); } }
		/// <summary>Plays the default clip; false when there is none.</summary>
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string animation)
		{
			foreach (AnimationState s in _states) s.playing = false;
			AnimationState state = State(animation);
			state.time = 0f;
			state.playing = true;
			return true;
		}
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void Stop() { foreach (AnimationState s in _states) { s.playing = false; s.time = 0f; } }
		/// <summary>Poses the object at the current times: the art is blank, so nothing changes.</summary>
		public void Sample() { }
	}

	/// <summary>One clip in an Animation: its time runs on with Time while it plays.</summary>
	public class AnimationState
	{
		float _time, _since;
		bool _playing;
		internal readonly AnimationClip clip;
		internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }
		public string name { get; }
		public float length { get { return clip.length; } }
		internal bool playing { get { return _playing; } set { _time = time; _since = Time.time; _playing = value; } }
		public float time
		{
			get { return _playing ? _time + Time.time - _since : _time; }
			set { _time = value; _since = Time.time; }
		}
	}

	public class AnimationClip : Object
	{
		readonly List<AnimationEvent> _events = new List<AnimationEvent>();
		readonly Dictionary<string, AnimationCurve> _curves = new Dictionary<string, AnimationCurve>();
		public bool legacy;
		public AnimationClip() { name = ""; }

		/// <summary>The time of the last key of its curves or of its last event (0 for a blank clip).</summary>
		public float length
		{
			get
			{
				float l = 0f;
				foreach (AnimationCurve c in _curves.Values) l = Mathf.Max(l, c.LastTime);
				foreach (AnimationEvent e in _events) l = Mathf.Max(l, e.time);
				return l;
			}
		}
		public void AddEvent(AnimationEvent evt) { _events.Add(evt); }
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			string key = relativePath + "/" + type.Name + "/" + propertyName;
			if (curve == null) _curves.Remove(key); else _curves[key] = curve;
		}
	}

	public class AnimationEvent
	{
		public string functionName = "";
		public float time;
	}

	/// <summary>A curve of keys kept in time order; Evaluate goes in a straight line between them.</summary>
	[Serializable]
	public class AnimationCurve
	{
		readonly List<KeyValuePair<float, float>> _keys = new List<KeyValuePair<float, float>>();
		internal float LastTime { get { return _keys.Count > 0 ? _keys[_keys.Count - 1].Key : 0f; } }

		/// <summary>Adds a key; returns its index, or -1 when a key at that time is already there.</summary>
		public int AddKey(float time, float value)
		{
			if (_keys.Exists(k => k.Key == time)) return -1;
			int i = _keys.FindIndex(k => k.Key > time);
			if (i < 0) i = _keys.Count;
			_keys.Insert(i, new KeyValuePair<float, float>(time, value));
			return i;
		}
		public float Evaluate(float time)
		{
			if (_keys.Count == 0) return 0f;
			if (time <= _keys[0].Key) return _keys[0].Value;
			for (int i = 1; i < _keys.Count; i++)
			{
				if (time > _keys[i].Key) continue;
				KeyValuePair<float, float> a = _keys[i - 1], b = _keys[i];
				return Mathf.Lerp(a.Value, b.Value, (time - a.Key) / (b.Key - a.Key));
			}
			return _keys[_keys.Count - 1].Value;
		}
	}
}
