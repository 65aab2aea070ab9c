// Stand-in for Unity's UnityEngine.ParticleSystem: no particles are drawn; a system keeps its settings and plays
// for main.duration seconds of scaled virtual time (none loops), together with its child systems.
using System.Collections.Generic;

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

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.playing = true;
				ps.startTime = Time.time;
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren)) ps.playing = false;
		}

		public bool IsAlive()
		{
			return IsAlive(true);
		}

		/// <summary>True while this system (or, with withChildren, any system below it) still plays.</summary>
		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				if (ps.Running()) return true;
			}
			return false;
		}

		bool Running()
		{
			return playing && Time.time - startTime < duration;
		}

		IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			if (!withChildren) return new[] { this };
			return GetComponentsInChildren<ParticleSystem>(true);
		}
	}
}
