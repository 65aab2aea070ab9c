// Stand-in for Unity's UnityEngine.Animation (legacy clips): no clips are sampled; Play starts the named clip,
// which then runs for a fixed half second of scaled virtual time, and Stop ends it.
namespace UnityEngine
{
	public class Animation : Behaviour
	{
		/// <summary>How long any clip plays; the real clips (panel and button tweens) are about this short.</summary>
		const float ClipSeconds = 0.5f;

		string current;
		float startTime;

		public bool isPlaying
		{
			get { return current != null && Time.time - startTime < ClipSeconds; }
		}

		/// <summary>Plays the default clip (named after the object).</summary>
		public bool Play()
		{
			return Play(gameObject.name);
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		/// <summary>Only one clip plays at a time here, so both modes restart from the new clip.</summary>
		public bool Play(string animation, PlayMode mode)
		{
			current = animation;
			startTime = Time.time;
			return true;
		}

		public void Stop()
		{
			current = null;
		}
	}
}
