// Stand-in for spine-unity's inspector attributes Spine.Unity.SpineSlot and SpineAnimation: they only mark string fields as slot or animation names.
using System;

namespace Spine.Unity {
	[AttributeUsage(AttributeTargets.Field)]
	public class SpineSlot : Attribute {
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SpineAnimation : Attribute {
		/// <summary>startsWith filters the names offered in the editor; dataField names the field holding the SkeletonDataAsset.</summary>
		public SpineAnimation (string startsWith = "", string dataField = "") {
		}
	}
}
