// Stand-in for Unity's UnityEngine.AudioSource: plays nothing audible, but keeps its clip, volume and loop, and knows
// whether it is still playing (a clip lasts one second of unscaled virtual time).
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		/// <summary>How long a clip plays: the clips here are blank placeholders without a length of their own.</summary>
		const float ClipSeconds = 1f;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		bool playing;
		bool paused;
		float startTime;
		float pausedAt;
		AudioClip playingClip;

		/// <summary>
		/// True from Play until Stop; a clip that does not loop also ends by itself once its length
		/// has passed. Changing the clip stops the source, as in Unity.
		/// </summary>
		public bool isPlaying
		{
			get
			{
				if (!playing || paused || (object)playingClip != clip || clip == null) return false;
				if (loop) return true;
				return Time.unscaledTime - startTime < ClipSeconds;
			}
		}

		public void Play()
		{
			if (clip == null)
			{
				playing = false;
				return;
			}
			// Unity loads the clip's data when it is played.
			clip.loadState = AudioDataLoadState.Loaded;
			playing = true;
			paused = false;
			playingClip = clip;
			startTime = Time.unscaledTime;
		}

		public void Stop()
		{
			playing = false;
			paused = false;
		}

		/// <summary>Holds playback; UnPause goes on from the same point.</summary>
		public void Pause()
		{
			if (!playing || paused) return;
			paused = true;
			pausedAt = Time.unscaledTime;
		}

		public void UnPause()
		{
			if (!paused) return;
			paused = false;
			startTime += Time.unscaledTime - pausedAt;
		}
	}
}
