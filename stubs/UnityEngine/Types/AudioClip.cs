// Stand-in for Unity's UnityEngine.AudioClip: a named sound with its load state; no audio data exists here.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>Placeholder clips have no data, so they are taken as loaded until unloaded.</summary>
		public AudioDataLoadState loadState { get; internal set; } = AudioDataLoadState.Loaded;

		public bool UnloadAudioData()
		{
			loadState = AudioDataLoadState.Unloaded;
			return true;
		}
	}
}
