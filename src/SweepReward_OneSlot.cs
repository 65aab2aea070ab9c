/*
 * Fills one row of the sweep result popup from the cached Dungeon_Sweep response. SetRewardInfo
 * labels the row and writes its gold and exp totals from one entry of dungeon_loot or, for the
 * bonus row, of bonus_loot. ShowItemAnimation then spawns pooled Item_OneSlot2 icons one at a
 * time, 0.25 s apart, and calls ShowNext on the result popup when done, so the rows reveal in
 * sequence.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using ElneRo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SweepReward_OneSlot : MonoBehaviour, IReset
{
    public GameObject itemOneSlot_obj;
    public Text title_text;
    public Text exp_text;
    public Text gold_text;

    /// <summary>
    /// Set by SetRewardInfo and read by ShowItemAnimation to choose which loot array to show.
    /// </summary>
    private bool isBonus;
    private readonly string ITEM_TAG = "ITEM_TAG";
    private List<GameObject> itemList = new List<GameObject>();

    #region Function
    public void SetRewardInfo(int index, int _difficult, bool _isBonus)
    {
        // Slots come from a pool, so icons from a previous use are returned first.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_TAG, itemList);

        isBonus = _isBonus;

        // Both amounts start at "+ 0", so an entry whose reward_type is neither 3 nor 4 leaves
        // both at zero.
        gold_text.text = "+ 0";
        exp_text.text = "+ 0";
        // Normal rows are numbered from one: index 0 is passed as 1.
        title_text.text = isBonus ? Localization.GetString("010000042") : Localization.GetString("010000066", index + 1);

        if (!isBonus)
        {
            // reward_type 3 goes to the gold text and 4 goes to the exp text, both taken only from
            // the entry at index.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().dungeon_loot[index].reward_type == 3)
                gold_text.text = "+ " + MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().dungeon_loot[index].quantity;
            else if (MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().dungeon_loot[index].reward_type == 4)
                exp_text.text = "+ " + MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().dungeon_loot[index].quantity;
        }
        else
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().bonus_loot[index].reward_type == 3)
                gold_text.text = "+ " + MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().bonus_loot[index].quantity;
            else if (MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().bonus_loot[index].reward_type == 4)
                exp_text.text = "+ " + MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().bonus_loot[index].quantity;
        }
    }

    public void ShowItemAnimation()
    {
        // The coroutine runs on this component, so it stops if the GameObject is deactivated.
        if (!isBonus) StartCoroutine(CreateDungeonReward());
        else StartCoroutine(CreateBonusReward());
    }

    /// <summary>
    /// Walks the whole dungeon_loot array and waits 0.25 s after every entry, even when it spawns
    /// nothing; four entries take about 1 s before ShowNext, and an empty array calls ShowNext at
    /// once.
    /// </summary>
    private IEnumerator CreateDungeonReward()
    {
        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().dungeon_loot.Length; i++)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().dungeon_loot[i].reward_type == 3)//Currency
            {
                GameObject _obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_TAG, itemOneSlot_obj, itemList);
                _obj.GetComponent<Item_OneSlot2>().SetInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().dungeon_loot[i].reward_id, MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().dungeon_loot[i].quantity, ENUM.ItemOneSlotType.Currency);
                _obj.SetActive(true);
            }
            else if (MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().dungeon_loot[i].reward_type == 2)//item
            {
                GameObject _obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_TAG, itemOneSlot_obj, itemList);
                _obj.GetComponent<Item_OneSlot2>().SetInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().dungeon_loot[i].reward_id, MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().dungeon_loot[i].quantity, ENUM.ItemOneSlotType.Item);
                _obj.SetActive(true);
                // Item rewards are also added to the player's items in DataManager as their icons
                // appear.
                MonoBehaviourSingleton<DataManager>.Instance.AddPlayerItem(MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().dungeon_loot[i].reward_id, MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().dungeon_loot[i].quantity);
            }
            yield return new WaitForSeconds(0.250f);
        }
        MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_SPStageSweepResult>(ENUM.PopPanelType.SPStageSweepResult).ShowNext();
    }

    /// <summary>
    /// Here type 3 becomes a Currency icon and every other type becomes an Item icon.
    /// </summary>
    private IEnumerator CreateBonusReward()
    {
        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().bonus_loot.Length; i++)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().bonus_loot[i].reward_type == 3)
            {
                GameObject _obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_TAG, itemOneSlot_obj, itemList);
                _obj.GetComponent<Item_OneSlot2>().SetInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().bonus_loot[i].reward_id, MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().bonus_loot[i].quantity, ENUM.ItemOneSlotType.Currency);
                _obj.SetActive(true);
            }
            else
            {
                GameObject _obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_TAG, itemOneSlot_obj, itemList);
                _obj.GetComponent<Item_OneSlot2>().SetInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().bonus_loot[i].reward_id, MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().bonus_loot[i].quantity, ENUM.ItemOneSlotType.Item);
                _obj.SetActive(true);
            }
            yield return new WaitForSeconds(0.250f);
        }
        MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_SPStageSweepResult>(ENUM.PopPanelType.SPStageSweepResult).ShowNext();
    }
    #endregion


    /// <summary>
    /// Returns the spawned icons to the pool.
    /// </summary>
    public void Reset()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_TAG, itemList);
    }
}
