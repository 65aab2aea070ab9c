using UnityEngine;

namespace ENUM {
	/// <summary>
	/// Values are implicit from 0, so Normal is also the default value.
	/// </summary>
	public enum ItemDisplaySituation {
		Normal,//顯示物品一般資訊
		Cost,//顯示花費
		Use,//顯示使用者現在猶有數量
		Equip,//顯示已經裝備
		/// <summary>
		/// Leaves the count text as it was.
		/// </summary>
		Equipping,
	}
}
