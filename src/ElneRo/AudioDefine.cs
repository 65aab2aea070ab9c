/*
 * Describes one sound by its short name, clip and loop start and end seconds, and groups a list of
 * such sounds in a ScriptableObject asset. The group can look sounds up by short name or by clip
 * name, and OnEnable makes sure its list exists.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using UnityEngine;
using UnityEngine.Serialization;

namespace ElneRo
{
	[System.Serializable]
	public class AudioDefine
	{
		/// <summary>
		/// Sound ids that callers pass to AudioManager by these names.
		/// </summary>
		public const string sys_ui_con02 = "sys_ui_con02";
		public const string lobby_bgm_Loop = "lobby_bgm_Loop";

		/// <summary>
		/// Set from serialized data or by the four-argument constructor. The public properties only
		/// read these fields.
		/// </summary>
		[SerializeField]
		private string _shortName;
		[SerializeField]
		private AudioClip _clip;
		[SerializeField]
		private float _loopSTime;
		[SerializeField]
		private float _loopETime;

		public AudioDefine() { }

		public AudioDefine(string shortName, AudioClip clip, float loopSTime, float loopETime)
		{
			_shortName = shortName;
			_clip = clip;
			_loopSTime = loopSTime;
			_loopETime = loopETime;
		}

		/// <summary>
		/// シーケンス名外部参照用
		/// </summary>
		public string shortName { get { return _shortName; } }
		/// <summary>
		/// AudioClip
		/// </summary>
		public AudioClip clip { get { return _clip; } }
		/// <summary>
		/// ループ開始時間(秒)
		/// </summary>
		public float loopSTime { get { return _loopSTime; } }
		/// <summary>
		/// ループ終了時間(秒)
		/// </summary>
		public float loopETime { get { return _loopETime; } }
	}

	public class AudioGroupDefine : ScriptableObject
	{
		[SerializeField]
		private string _groupName;
		/// <summary>
		/// FormerlySerializedAs lets assets saved with the older field name "audio" still load into
		/// _audio.
		/// </summary>
		[SerializeField, FormerlySerializedAs("audio")]
		private List<AudioDefine> _audio;

		/// <summary>
		/// 先頭のAudioDefine。
		/// </summary>
		public AudioDefine main
		{
			get
			{
				// Returns null when the list is missing or empty.
				if (_audio != null && _audio.Count > 0) {
					return _audio[0];
				}
				return null;
			}
		}

		/// <summary>
		/// グループ名
		/// </summary>
		public string groupName
		{
			get
			{
				// Falls back to the asset's own object name when no group name is set.
				if (string.IsNullOrEmpty(_groupName)) {
					return name;
				}
				return _groupName;
			}
		}

		public ReadOnlyCollection<AudioDefine> defines
		{
			get
			{
				// AsReadOnly wraps the live list without copying it, so later changes to _audio
				// show through.
				return _audio.AsReadOnly();
			}
		}

		public AudioDefine FindWithShortName(string shortName)
		{
			if (_audio == null) {
				return null;
			}
			// List.Find returns the first match, or null if there is none, so a duplicated short
			// name resolves to the earliest entry.
			return _audio.Find((val) =>
			{
				return val.shortName == shortName;
			});
		}

		public AudioDefine FindWithClipName(string clipName)
		{
			if (_audio == null) {
				return null;
			}
			return _audio.Find((val) =>
			{
				// Entries without a clip never match.
				if (val.clip == null) {
					return false;
				}
				return val.clip.name == clipName;
			});
		}

		void OnEnable()
		{
			// Ensures the lookups and defines find a list even on a fresh asset.
			if (_audio == null) {
				_audio = new List<AudioDefine>();
			}
		}
	}
}
