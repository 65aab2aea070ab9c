/*
 * Fills a cave stage's reward panel from daily master data. It sets a title with the stage number
 * and two tip texts, spawns the guaranteed rewards from a pooled item template, and shows one
 * random reward in a fixed slot. Entries are looked up by a key built from "cave_reward_" and the
 * stage number, and the random reward uses the same key with a "_1" suffix. Item rewards of the
 * CardvPvP or Normal owned types are set up with their level; other items and character rewards
 * are set up without it. Every slot gets long-press item details, and Reset returns the spawned
 * list items to the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using System.Collections.Generic;

public class RewardListControl : MonoBehaviour, IReset
{
    public Text title_Text;
    public Text tipMust_Text;
    public Text tipRandom_Text;
    public GameObject item_Obj;
    /// <summary>
    /// Pool tag used for both spawning and despawning the guaranteed reward slots.
    /// </summary>
    const string REWARDLISTITEM = "rewardItemList";
    public GameObject ranItem_Obj;
    /// <summary>
    /// Example: stage 3 reads "cave_reward_3" for the guaranteed rewards and "cave_reward_3_1" for
    /// the random one.
    /// </summary>
    public const string caveKey = "cave_reward_";

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    List<GameObject> rewardItemList = new List<GameObject>();
    public void Reset()
    {
        PoolManager.Instance.DespawnList(REWARDLISTITEM, rewardItemList);
    }

    public void SetRewardInfo(int stage)
    {
        title_Text.text = Localization.GetString("031000008", stage);
        tipMust_Text.text = Localization.GetString("031000037");
        tipRandom_Text.text = Localization.GetString("031000038");
        // Earlier slots are returned first, so calling this again for another stage does not pile
        // up items.
        PoolManager.Instance.DespawnList(REWARDLISTITEM, rewardItemList);

        // Slots are created in reward_list order, and the entry is looked up again on each
        // iteration.
        for (int i = 0; i < GameAPI.Instance.GetMaster_Data_Daily().giftbox_reward_data.GetData(caveKey + stage).reward_list.Length; i++)
        {
            APIClass.Master_Data_Daily.Reward_Data.Reward_List_Data reward = GameAPI.Instance.GetMaster_Data_Daily().giftbox_reward_data.GetData(caveKey + stage).reward_list[i];
            GameObject obj = PoolManager.Instance.SpawnInList(REWARDLISTITEM, item_Obj, rewardItemList);


            // A reward of any other type still gets a slot, which is activated without SetInfo.
            if (reward.type == (int)ENUM.ItemOneSlotType.Item/*物品*/)
            {
                // Only these two owned item types pass reward.lv to SetInfo.
                if (DataManager.Instance.GetItemType(reward.item_id) == (int)ENUM.OwnedItemType.CardvPvP || DataManager.Instance.GetItemType(reward.item_id) == (int)ENUM.OwnedItemType.Normal)
                {
                    obj.GetComponent<Item_OneSlot2>().SetInfo(reward.item_id, reward.count, reward.lv, (ENUM.ItemOneSlotType)reward.type).EnableLongPressShowItemDetail();
                }
                else
                {
                    obj.GetComponent<Item_OneSlot2>().SetInfo(reward.item_id, reward.count, (ENUM.ItemOneSlotType)reward.type).EnableLongPressShowItemDetail();
                }

            }
            else if (reward.type == (int)ENUM.ItemOneSlotType.Character/*魂片*/)
            {
                obj.GetComponent<Item_OneSlot2>().SetInfo(reward.item_id, reward.count, (ENUM.ItemOneSlotType)reward.type).EnableLongPressShowItemDetail();
            }

            obj.SetActive(true);
        }

        // Only the first entry of the "_1" list is shown, and it goes into the single fixed
        // ranItem_Obj slot rather than a pooled one.
        APIClass.Master_Data_Daily.Reward_Data.Reward_List_Data ramReward = GameAPI.Instance.GetMaster_Data_Daily().giftbox_reward_data.GetData(caveKey + stage + "_1").reward_list[0];
        if (ramReward.type == (int)ENUM.ItemOneSlotType.Item/*物品*/)
        {
            if (DataManager.Instance.GetItemType(ramReward.item_id) == (int)ENUM.OwnedItemType.CardvPvP || DataManager.Instance.GetItemType(ramReward.item_id) == (int)ENUM.OwnedItemType.Normal)
            {
                ranItem_Obj.GetComponent<Item_OneSlot2>().SetInfo(ramReward.item_id, ramReward.count, ramReward.lv, (ENUM.ItemOneSlotType)ramReward.type).EnableLongPressShowItemDetail();
            }
            else
            {
                ranItem_Obj.GetComponent<Item_OneSlot2>().SetInfo(ramReward.item_id, ramReward.count, (ENUM.ItemOneSlotType)ramReward.type).EnableLongPressShowItemDetail();
            }

        }
        else if (ramReward.type == (int)ENUM.ItemOneSlotType.Character/*魂片*/)
        {
            ranItem_Obj.GetComponent<Item_OneSlot2>().SetInfo(ramReward.item_id, ramReward.count, (ENUM.ItemOneSlotType)ramReward.type).EnableLongPressShowItemDetail();
        }
        // Activated even when the type matched neither branch, in which case the slot keeps its
        // previous content.
        ranItem_Obj.SetActive(true);

    }
}
