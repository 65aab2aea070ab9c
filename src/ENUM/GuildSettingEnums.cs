/*
 * Guild actions numbered from 1, and a membership state whose zero value is Null.
 */
using UnityEngine;

namespace ENUM {
	public enum GuildSetting {
		CanNotJoin = 1,
		CanJoin,
		Free,
		SelectIcon,
		ChangeIcon,
		ChangeName,
		ChangeInfo,
		SetSetting,
		UpdatePage,
	}

	public enum GuildState {
		Null = 0,
		Waiting,
		Joined,
		Refuse,
		Leave,
	}
}
