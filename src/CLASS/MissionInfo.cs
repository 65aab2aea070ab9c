/*
 * Builds a display model for one mission. Master data supplies the threshold, the name, the reward
 * and the link target. The player's mission list, filtered by the given refresh type, supplies the
 * current progress and status. The reward list from the common reward table is then copied entry
 * by entry into ItemInfo objects. Each value is fetched through the GameAPI singleton again rather
 * than through a cached reference.
 */
using ElneRo;
using ENUM;

namespace CLASS
{
	public class MissionInfo
	{
		public string id;
		public string title;
		public int maxprogress;
		public int nowprogress;
		public int status;
		public string link_to;
		public ItemInfo[] itemarray;

		/// <summary>
		/// missionkey must exist both in master mission data and under the type group of the
		/// player's mission list. type selects which refresh group is read.
		/// </summary>
		public MissionInfo (string missionkey, string type)
		{
			id = missionkey;
			maxprogress = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes ().mission_data.GetData (missionkey).threshold;
			// A threshold of 0 means the name is localized with no arguments. Otherwise the
			// threshold is passed as a format argument, so a threshold of 5 calls GetString(name,
			// {5}).
			if (maxprogress == 0)
			{
				title = Localization.GetString (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes ().mission_data.GetData (missionkey).name);
			}
			else
			{
				title = Localization.GetString (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes ().mission_data.GetData (missionkey).name, new object[]{ maxprogress});
			}
			nowprogress = MonoBehaviourSingleton<GameAPI>.Instance.GetMission_List ().refresh_type.GetData (type).mission_data.GetData (missionkey).mission_value;
			status = MonoBehaviourSingleton<GameAPI>.Instance.GetMission_List ().refresh_type.GetData (type).mission_data.GetData (missionkey).status;
			// The array length matches the reward list of the mission's reward_id. If that list is
			// empty, the array is empty and the loop below never runs.
			itemarray = new ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes ().cmn_reward_data.GetData (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes ().mission_data.GetData (missionkey).reward_id).reward_list.Length];
			link_to = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes ().mission_data.GetData (missionkey).link_to;
			
			for (int i = 0; i < itemarray.Length; i++)
			{
				// This uses the parameterless ItemInfo constructor, and the four fields below are
				// filled one at a time from the same reward entry at index i.
				itemarray [i] = new ItemInfo();
				itemarray[i].id = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().cmn_reward_data.
                                    GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().mission_data.GetData(missionkey).reward_id).
                                    reward_list[i].item_id;

				// The reward entry's type value is cast directly to ItemOneSlotType, so its
				// numbering must match that enum.
				itemarray[i].type = (ItemOneSlotType)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().cmn_reward_data.
                                    GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().mission_data.GetData(missionkey).reward_id).
                                    reward_list[i].type;

				itemarray[i].count = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().cmn_reward_data.
                                    GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().mission_data.GetData(missionkey).reward_id).
                                    reward_list[i].count;

				itemarray[i].lv = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().cmn_reward_data.
                                    GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().mission_data.GetData(missionkey).reward_id).
                                    reward_list[i].lv;
			}
		}
	}
}
