// Stand-in for the Unity engine's ParticleSystem and ParticleSystemSimulationSpace: written from the
// game's calls, not from the engine's source. Inert: no particle is ever alive. It holds the values
// set on it and whether it was played.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float emissionRate = 10f;
		public int maxParticles = 1000;
		public float duration = 5f;
		public ParticleSystemSimulationSpace simulationSpace = ParticleSystemSimulationSpace.Local;
		float _startedAt;
		bool _playing;

		public struct Particle
		{
			public Vector3 position { get; set; }
			public float lifetime { get; set; }
			public float startLifetime { get; set; }
		}

		public bool isPlaying { get { return _playing; } }
		public float time { get { return _playing ? Time.time - _startedAt : 0f; } }
		public int particleCount { get { return 0; } }

		/// <summary>Plays this system and those of its children, as the engine does.</summary>
		public void Play() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) { if (!p._playing) p._startedAt = Time.time; p._playing = true; } }
		public void Stop() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p._playing = false; }
		/// <summary>No particle is made: the effect is not drawn.</summary>
		public void Emit(int count) { }
		public int GetParticles(Particle[] particles) { return 0; }
		public void SetParticles(Particle[] particles, int size) { }
	}

	public enum ParticleSystemSimulationSpace { Local = 0, World = 1 }
}
