// Stand-in for Unity's UnityEngine.Video.VideoPlayer: no video is decoded. Prepare finishes after a short while
// of unscaled virtual time, Play then runs for a few virtual seconds and stops by itself (or at Stop).
namespace UnityEngine.Video
{
	public enum VideoAudioOutputMode
	{
		AudioSource = 1,
		Direct = 2,
	}

	public class VideoPlayer : Behaviour
	{
		/// <summary>Time Prepare takes.</summary>
		const float PrepareSeconds = 0.2f;
		/// <summary>How long every video plays.</summary>
		const float PlaySeconds = 3f;

		bool preparing;
		float prepareStart;
		bool playing;
		float playStart;
		Texture frame;

		public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.Direct;

		/// <summary>The file or address of the video; nothing is read from it.</summary>
		public string url { get; set; }

		public bool isPrepared
		{
			get { return preparing && Time.unscaledTime - prepareStart >= PrepareSeconds; }
		}

		public bool isPlaying
		{
			get { return playing && Time.unscaledTime - playStart < PlaySeconds; }
		}

		/// <summary>
		/// The picture the video is drawn into, named after the video file (or the object when no url
		/// is set); null until the player is prepared.
		/// </summary>
		public Texture texture
		{
			get
			{
				if (!isPrepared) return null;
				string title = string.IsNullOrEmpty(url) ? gameObject.name : System.IO.Path.GetFileNameWithoutExtension(url);
				if (frame == null || frame.name != title) frame = new Texture { name = title, width = Screen.width, height = Screen.height };
				return frame;
			}
		}

		public void Prepare()
		{
			if (preparing) return;
			preparing = true;
			prepareStart = Time.unscaledTime;
		}

		/// <summary>Starts at once; a player that was not prepared is made ready on the spot.</summary>
		public void Play()
		{
			if (!isPrepared)
			{
				preparing = true;
				prepareStart = Time.unscaledTime - PrepareSeconds;
			}
			playing = true;
			playStart = Time.unscaledTime;
		}

		/// <summary>Stops playback and drops the prepared content, as Unity does.</summary>
		public void Stop()
		{
			playing = false;
			preparing = false;
		}

		/// <summary>Audio is not produced here; the track settings are accepted and have no effect.</summary>
		public void EnableAudioTrack(ushort trackIndex, bool enabled)
		{
		}

		public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
		{
		}
	}
}
