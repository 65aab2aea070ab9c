/*
 * Describes one equipment slot of one character, either from values passed in or by reading them
 * from the DataManager singleton. The lookup constructor must set name before the picture name,
 * because the picture name is fetched by equipment name rather than by character and type. For
 * Medal and Seal it also compares the player's level with an activation level from master data to
 * decide isLock.
 */
using ElneRo;
using ENUM;
using UnityEngine;


namespace CLASS
{
	public class EquipInfo
	{
		public string charID;
		public EquipType type;
		public string name;
		public string pic_name;
		public int level;
		public int quality_level;
		public int star_level;
		public int exp;
		public bool isLock;

		/// <summary>
		/// isLock is never set here, so it keeps its default of false.
		/// </summary>
		public EquipInfo (string _charID, EquipType _type, string _name, int _level, int _quality_level, int _star_level, int _exp, string _pic_name)
		{
			charID = _charID;
			type = _type;
			name = _name;
			level = _level;
			pic_name = _pic_name;
			quality_level = _quality_level;
			star_level = _star_level;
			exp = _exp;
		}

		public EquipInfo (string _charID, EquipType _type)
		{
			charID = _charID;
			type = _type;
			// name is assigned first on purpose, because GetPicName below takes it as its key.
			name = MonoBehaviourSingleton<DataManager>.Instance.GetEquipDataKey (_charID, _type);
			level = MonoBehaviourSingleton<DataManager>.Instance.GetEquipLevel (_charID, _type);
			pic_name = MonoBehaviourSingleton<DataManager>.Instance.GetPicName (name);
			quality_level = MonoBehaviourSingleton<DataManager>.Instance.GetEquipQualityLevel (_charID, _type);
			star_level = MonoBehaviourSingleton<DataManager>.Instance.GetEquipStarLevel(_charID, _type);
			exp = MonoBehaviourSingleton<DataManager>.Instance.GetEquipExp (_charID, _type);

			// Every type other than Medal and Seal stays unlocked.
			isLock = false;
			if (_type == EquipType.Medal)
			{
				// The comparison is a strict less-than. For example, a player at level 5 with
				// act_lv 10 gets true, while level 10 against act_lv 10 gets false.
				isLock = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me ().user_data.level < MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes ().ui_activate_data.GetData ("10").act_lv ? true : false;
			}
			else if (_type == EquipType.Seal)
			{
				isLock = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me ().user_data.level < MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes ().ui_activate_data.GetData ("11").act_lv ? true : false;
			}
		}
	}
}
