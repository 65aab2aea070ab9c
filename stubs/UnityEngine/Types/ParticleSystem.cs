// Stand-in for Unity's UnityEngine.ParticleSystem: no particles are drawn; a system keeps its settings and plays
// for main.duration seconds of scaled virtual time (none loops), together with its child systems.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		float duration = 1f;
		int maxParticles = 1000;

		bool playing;
		float startTime;

		/// <summary>The main settings. Like Unity's, the struct is a handle: setting a value on a copy changes the system.</summary>
		public MainModule main { get { return new MainModule(this); } }

		public struct MainModule
		{
			readonly ParticleSystem system;

			internal MainModule(ParticleSystem system) { this.system = system; }

			public float duration
			{
				get { return system.duration; }
				set { system.duration = value; }
			}

			public int maxParticles
			{
				get { return system.maxParticles; }
				set { system.maxParticles = value; }
			}
		}

		/// <summary>Starts this system and the systems below it, as Unity's Play() does.</summary>
		public void Play()
		{
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
			{
				ps.playing = true;
				ps.startTime = Time.time;
			}
		}

		public void Stop()
		{
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) ps.playing = false;
		}

		/// <summary>True while this system or any system below it still plays.</summary>
		public bool IsAlive()
		{
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
			{
				if (ps.playing && Time.time - ps.startTime < ps.duration) return true;
			}
			return false;
		}
	}
}
