/*
 * Three body states for the beginner example character, with Idle = 0 as the default.
 */
using UnityEngine;
using Spine.Unity;

namespace Spine.Unity.Examples {
	public enum SpineBeginnerBodyState {
		Idle, Running, Jumping
	}
}
