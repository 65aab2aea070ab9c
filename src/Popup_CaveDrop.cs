/*
 * Shows the rewards for today's cave floor. SetDropInfo returns earlier slots to the pool, then
 * spawns one Item_OneSlot2 for each entry of the daily giftbox reward stored under "cave_reward_"
 * plus today_floor. On floors divisible by 5 it adds one more slot from the entry keyed with "_1"
 * appended. Type 2 rewards whose item type is 4 or 6 are given a level; other type 2 rewards and
 * type 3 rewards are not. The confirm button closes the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Popup_CaveDrop : GamePanel
{
    public Text title_Text;
    public GameObject item_Obj;
    public GameObject confirm_Btn;
    public const string DROPITEMLIST = "dropItemList";
    public List<GameObject> dropItemList = new List<GameObject>();
    private void Start()
    {
        EventListener.Get(confirm_Btn).onClick = OnClickFunction;
        // The title is set once in Start, not on each In.
        title_Text.text = Localization.GetString("031000025");
    }
    private void Update()
    {

    }
    public override void In()
    {
        SetDropInfo();
        base.In();
    }
    public void SetDropInfo()
    {
        PoolManager.Instance.DespawnList(DROPITEMLIST, dropItemList);
        // The loop bound looks the table up again on every pass; for today_floor 7 the key is
        // "cave_reward_7".
        for (int i = 0; i < GameAPI.Instance.GetMaster_Data_Daily().giftbox_reward_data.GetData("cave_reward_" + GameAPI.Instance.GetCave_Current().today_floor).reward_list.Length; i++)
        {
            APIClass.Master_Data_Daily.Reward_Data.Reward_List_Data _Reward_List_data = GameAPI.Instance.GetMaster_Data_Daily().giftbox_reward_data.GetData(
                "cave_reward_" + GameAPI.Instance.GetCave_Current().today_floor).reward_list[i];
            GameObject droppeditemobj = PoolManager.Instance.SpawnInList(DROPITEMLIST, item_Obj, dropItemList);
            // Entries of any type other than 2 or 3 still get a slot spawned and activated, with
            // SetInfo never called on it.
            if (_Reward_List_data.type == 2)
            {

                // Item types 4 and 6 are the only ones that pass the entry's lv to SetInfo.
                if (DataManager.Instance.GetItemType(_Reward_List_data.item_id) == 6 ||
                    DataManager.Instance.GetItemType(_Reward_List_data.item_id) == 4)
                {
                    // The numeric reward type is cast directly to ENUM.ItemOneSlotType, so the
                    // values 2 and 3 have to match that enum.
                    droppeditemobj.GetComponent<Item_OneSlot2>().SetInfo(_Reward_List_data.item_id, _Reward_List_data.count, _Reward_List_data.lv, (ENUM.ItemOneSlotType)_Reward_List_data.type).EnableLongPressShowItemDetail();
                }
                else
                {
                    droppeditemobj.GetComponent<Item_OneSlot2>().SetInfo(_Reward_List_data.item_id, _Reward_List_data.count, (ENUM.ItemOneSlotType)_Reward_List_data.type).EnableLongPressShowItemDetail();
                }
            }
            else if (_Reward_List_data.type == 3)
            {
                droppeditemobj.GetComponent<Item_OneSlot2>().SetInfo(_Reward_List_data.item_id, _Reward_List_data.count, (ENUM.ItemOneSlotType)_Reward_List_data.type).EnableLongPressShowItemDetail();
            }
            droppeditemobj.SetActive(true);
        }
        // For example, today_floor 10 gives 10 % 5 == 0 and reads "cave_reward_10_1"; floor 12
        // skips this block. Only entry 0 of that reward list is shown.
        if (GameAPI.Instance.GetCave_Current().today_floor % 5 == 0)
        {
            APIClass.Master_Data_Daily.Reward_Data.Reward_List_Data _Reward_List_data = GameAPI.Instance.GetMaster_Data_Daily().giftbox_reward_data.GetData(
                "cave_reward_" + GameAPI.Instance.GetCave_Current().today_floor + "_1").reward_list[0];
            GameObject droppeditemobj = PoolManager.Instance.SpawnInList(DROPITEMLIST, item_Obj, dropItemList);
            // Follows the same type and level rules as the main loop above.
            if (_Reward_List_data.type == 2)
            {
                if (DataManager.Instance.GetItemType(_Reward_List_data.item_id) == 6 ||
                    DataManager.Instance.GetItemType(_Reward_List_data.item_id) == 4)
                {
                    droppeditemobj.GetComponent<Item_OneSlot2>().SetInfo(_Reward_List_data.item_id, _Reward_List_data.count, _Reward_List_data.lv, (ENUM.ItemOneSlotType)_Reward_List_data.type).EnableLongPressShowItemDetail();
                }
                else
                {
                    droppeditemobj.GetComponent<Item_OneSlot2>().SetInfo(_Reward_List_data.item_id, _Reward_List_data.count, (ENUM.ItemOneSlotType)_Reward_List_data.type).EnableLongPressShowItemDetail();
                }
            }
            else if (_Reward_List_data.type == 3)
            {
                droppeditemobj.GetComponent<Item_OneSlot2>().SetInfo(_Reward_List_data.item_id, _Reward_List_data.count, (ENUM.ItemOneSlotType)_Reward_List_data.type).EnableLongPressShowItemDetail();
            }
            droppeditemobj.SetActive(true);
        }
    }
    private void OnClickFunction(GameObject btn)
    {
        if (btn == confirm_Btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CaveDrop);
        }
    }
}
