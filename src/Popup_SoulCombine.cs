/*
 * Popup for combining several souls of one item and star into the next star, using rateNum (2)
 * souls per result. SetInfo stores the soul, In sets the static texts, and OnIn renders the soul
 * through SetSoulInfo; OnOut returns the pooled stat rows. The plus and minus buttons cycle the
 * result count between 1 and the owned count divided by rateNum, updating the needed souls and the
 * coin cost. Combining sends a star-up request, then reloads the soul list and re-renders both
 * this popup and the SoulSelect list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using APIClass;
using ENUM;

public class Popup_SoulCombine : GamePanel
{
    public Text soulName_Text;
    public GameObject leftBeforeSoul_Obj;
    public GameObject leftAfterSoul_Obj;
    public GameObject topBeforeSoul_Obj;
    public GameObject botAfterSoul_Obj;
    public Text ownCount_Text;
    public Text needCount_Text;
    public Text topTitle_Text;
    public Text tipTitle_Text;
    public Text combine_Text;
    public Text infoTitle_Text;
    public Text needCountTitle_Text;
    public Text needCoin_Text;
    public GameObject close_Btn;
    public GameObject plus_Btn;
    public GameObject dec_Btn;
    public Text changeNum_Text;
    public GameObject combine_Btn;
    public GameObject universal_Btn;

    private Player_Get_Soul_List.Soul_Data mData;
    /// <summary>
    /// Souls used up per combined result; the needed count shown and sent is rateNum * changeNum.
    /// </summary>
    private int rateNum = 2;
    private int needNumber;
    /// <summary>
    /// Number of results chosen; SetSoulInfo resets it to 1.
    /// </summary>
    private int changeNum;
    /// <summary>
    /// Owned count divided by rateNum with integer division: owning 5 gives 2, owning 1 gives 0.
    /// </summary>
    private int maxNum;
    private int ownNum;
    public GameObject plusValue;
    public const string PLUSCOMBINEVALUE = "plusValueCombine";
    /// <summary>
    /// Stat rows spawned from the pool; they are despawned before each render and in OnOut so rows
    /// don't pile up.
    /// </summary>
    List<GameObject> plusCombineObjList = new List<GameObject>();

    void Start()
    {
        EventListener.Get(close_Btn).onClick = OnClickFunction;
        EventListener.Get(plus_Btn).onClick = OnClickFunction;
        EventListener.Get(dec_Btn).onClick = OnClickFunction;
        EventListener.Get(combine_Btn).onClick = OnClickFunction;
        EventListener.Get(universal_Btn).onClick = OnClickFunction;

        infoTitle_Text.text = Localization.GetString("030000001");
    }

    void Update()
    {

    }

    /// <summary>
    /// Only stores the soul; rendering happens in OnIn.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        mData = (Player_Get_Soul_List.Soul_Data)_data[0];
    }

    public override void In()
    {
        Utility.GetComponent<Text>(combine_Btn, "Title_Text").text = Localization.GetString("030000009");
        Utility.GetComponent<Text>(universal_Btn, "Title_Text").text = Localization.GetString("030000018");
        topTitle_Text.text = Localization.GetString("030000014");
        tipTitle_Text.text = Localization.GetString("030000015");
        combine_Text.text = Localization.GetString("030000016");
        needCountTitle_Text.text = Localization.GetString("030000017");

        base.In();
    }

    protected override void OnIn()
    {
        SetSoulInfo(mData);
    }

    protected override void OnOut()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(PLUSCOMBINEVALUE, plusCombineObjList);
    }

    public void SetSoulInfo(Player_Get_Soul_List.Soul_Data newData)
    {
        mData = newData;
        soulName_Text.text = MonoBehaviourSingleton<DataManager>.Instance.GetItemName(mData.item_id);
        leftBeforeSoul_Obj.GetComponent<Item_OneSlot2>().SetInfo(mData.item_id, 0, mData.star, ENUM.ItemOneSlotType.Item, null);
        topBeforeSoul_Obj.GetComponent<Item_OneSlot2>().SetInfo(mData.item_id, 0, mData.star, ENUM.ItemOneSlotType.Item, null);
        leftAfterSoul_Obj.GetComponent<Item_OneSlot2>().SetInfo(mData.item_id, 0, mData.star + 1, ENUM.ItemOneSlotType.Item, null);
        botAfterSoul_Obj.GetComponent<Item_OneSlot2>().SetInfo(mData.item_id, 0, mData.star + 1, ENUM.ItemOneSlotType.Item, null);
        ownCount_Text.text = Localization.GetString("030000033", MonoBehaviourSingleton<DataManager>.Instance.GetSoulCount(mData.item_id, mData.star));
        ownNum = MonoBehaviourSingleton<DataManager>.Instance.GetSoulCount(mData.item_id, mData.star);
        changeNum = 1;
        maxNum = ownNum / rateNum;
        needCount_Text.text = Localization.GetString("030000034", rateNum * changeNum);
        changeNum_Text.text = changeNum.ToString();
        // Coin cost is the item's plus_img parsed as an int, times the star, times the
        // soul_elc_coin_cost setting. changeNum is 1 here, so it is left out of this line, while
        // the buttons multiply by it. For example, 3 * star 2 * setting 100 gives 600, and 1200
        // for two results.
        needCoin_Text.text = (Utility.LoadInt(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().item_data.GetData(mData.item_id).plus_img) * mData.star * (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.soul_elc_coin_cost).ToString();

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(PLUSCOMBINEVALUE, plusCombineObjList);

        // Adds one row per stat key in the item's star table. Each row's before value is the list
        // entry at star - 1 and its after value is the entry at star, so star 1 compares entries 0
        // and 1. Passing isNew false keeps the after part visible.
        foreach (string i in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_star_data.GetData(newData.item_id).star_value.Keys)
        {
            GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(PLUSCOMBINEVALUE, plusValue, plusCombineObjList);
            obj.GetComponent<PlusvalueControl>().SetPlusValue(Utility.LoadInt(i), MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_star_data.GetData(newData.item_id).star_value[i][newData.star - 1], MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_star_data.GetData(newData.item_id).star_value[i][newData.star], false, true);
            obj.SetActive(true);
        }
    }

    void OnClickFunction(GameObject btn)
    {
        if (btn == close_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.SoulCombine);
        }
        else if (btn == plus_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Counts past maxNum wrap to 1: with maxNum 2, presses go 1, 2, 1. With maxNum 0 the
            // count stays at 1.
            changeNum = (changeNum + 1 <= maxNum) ? changeNum + 1 : 1;
            needCount_Text.text = Localization.GetString("030000034", rateNum * changeNum);
            changeNum_Text.text = changeNum.ToString();
            needCoin_Text.text = (Utility.LoadInt(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().item_data.GetData(mData.item_id).plus_img) * mData.star * (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.soul_elc_coin_cost * changeNum).ToString();
        }
        else if (btn == dec_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Going below 1 wraps to maxNum; with maxNum 0 the count becomes 0.
            changeNum = (changeNum - 1 > 0) ? changeNum - 1 : maxNum;
            needCount_Text.text = Localization.GetString("030000034", rateNum * changeNum);
            changeNum_Text.text = changeNum.ToString();
            needCoin_Text.text = (Utility.LoadInt(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().item_data.GetData(mData.item_id).plus_img) * mData.star * (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.soul_elc_coin_cost * changeNum).ToString();
        }
        else if (btn == combine_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Sends the total number of souls to use, changeNum * rateNum, along with the current
            // star.
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Star_Up(mData.item_id, changeNum * rateNum, mData.star, OnPlayerSoulStarUp);
        }
        else if (btn == universal_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Opens the exchange popup for the same item and star.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.SoulExchange, mData.item_id, mData.star);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.SoulExchange);
        }
    }

    /// <summary>
    /// Waits for the reloaded soul list before re-rendering; on failure the popup stays as it is.
    /// </summary>
    void OnPlayerSoulStarUp(bool isSucess, int errorCode, object mobj)
    {
        if (isSucess)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Get_Soul_List(OnRefresh);
        }
    }

    /// <summary>
    /// Re-renders with the same mData, which resets changeNum to 1, and repopulates the SoulSelect
    /// popup with null.
    /// </summary>
    public void OnRefresh(bool isSucess, int errorCode, object mobj)
    {
        if (isSucess)
        {
            SetSoulInfo(mData);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_SoulSelect>(PopPanelType.SoulSelect).PopulateSoul(null);
        }
    }
}
