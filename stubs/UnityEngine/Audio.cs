// Stand-in for the Unity engine's audio (AudioSource, AudioClip, AudioListener): written from the
// game's calls, not from the engine's source. Inert: nothing is heard. A source holds its clip and
// settings and counts as playing for the clip's length (0 for the blank placeholder clips) or, when
// it loops, until it is stopped.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		AudioClip() { name = ""; }
		public float length { get { return 0f; } }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		bool _playing;
		float _startedAt;

		public bool isPlaying { get { return _playing && (loop || clip != null && Time.time - _startedAt < clip.length); } }
		public void Play() { _playing = true; _startedAt = Time.time; }
		public void Stop() { _playing = false; }
	}

	public class AudioListener : Behaviour { }
}
