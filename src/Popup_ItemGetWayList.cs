/*
 * A popup listing the ways to obtain one item. SetInfo stores the item id, and In makes sure
 * player stage data and the gacha list are loaded, requesting Player_Stage and then Gacha_List
 * when missing, before SetGetWayUI fills the header and builds the rows. Stage sources go into
 * stageList keyed by area type and other sources into otherList keyed by GetWayType; CreateList
 * spawns one pooled GetWay_OneSlot per key. Out resets and despawns those rows and clears both
 * dictionaries so the next opening starts empty.
 */
using System.Collections.Generic;
using APIClass;
using CodeStage.AntiCheat.ObscuredTypes;
using ENUM;
using CLASS;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Popup_ItemGetWayList : GamePanel
{
    public GameObject getWay_obj;
    public GameObject name_obj;
    public GameObject amount_obj;
    public GameObject close_btn;
    public Text title_text;
    public Text tip_text;

    public Item_OneSlot2 itemIcon_oneSlot;

    /// <summary>
    /// The same tag is used by SpawnInList and DespawnList, so rows go back to the pool they came
    /// from.
    /// </summary>
    private readonly string GETWAY_ITEM_TAG = "GetWayItem";
    /// <summary>
    /// Tracks every spawned row so Out can reset and despawn them.
    /// </summary>
    private List<GameObject> m_getWayList = new List<GameObject>();

    private Master_Data_Daily.Item_Data item_Data;
    private Player_Stage playerStageList;

    private ItemInfo itemInfo = new ItemInfo();
    /// <summary>
    /// Keyed by (int)AreaType, each entry holding one stage id; Dictionary.Add throws on a repeated
    /// key, so Out must clear this before the popup is filled again.
    /// </summary>
    private Dictionary<int, List<string>> stageList = new Dictionary<int, List<string>>();
    /// <summary>
    /// Keyed by (int)GetWayType and holding every source id for that category, but CreateList reads
    /// only the first.
    /// </summary>
    private Dictionary<int, List<string>> otherList = new Dictionary<int, List<string>>();

    private string m_ItemId;
    private bool isHaveItem;

    private void Start()
    {
        EventListener.Get(close_btn).onClick += OnClickFunction;
    }

    /// <summary>
    /// Each row is reset before despawning so pooled rows carry no sprite or lock state, and
    /// clearing the dictionaries keeps the next SetGetWayList from adding duplicate keys.
    /// </summary>
    public override void Out(UnityAction action = null)
    {
        foreach (GameObject obj in m_getWayList)
        {
            obj.GetComponent<GetWay_OneSlot>().Reset();
        }
        PoolManager.Instance.DespawnList(GETWAY_ITEM_TAG, m_getWayList);
        stageList.Clear();
        otherList.Clear();
        itemIcon_oneSlot.Reset();
        itemIcon_oneSlot.gameObject.SetActive(false);
        base.Out(action);
    }

    /// <summary>
    /// When stage data is missing, OnPlayerStage requests the gacha list next and OnGachaList
    /// builds the UI, so SetGetWayUI runs only after both are loaded; base.In is called inside
    /// SetGetWayUI, not here.
    /// </summary>
    public override void In()
    {
        if (GameAPI.Instance.GetPlayer_Stage() == null)
        {
            GameAPI.Instance.Player_Stage(OnPlayerStage);
        }
        else if (GameAPI.Instance.GetGacha_List() == null)
        {
            GameAPI.Instance.Gacha_List(OnGachaList);
        }
        else
        {
            SetGetWayUI();
        }
    }

    protected override void OnOut() { }

    public override void SetInfo(params object[] _data)
    {
        // _data[0] must be the item id; the icon stays hidden until SetGetWayUI shows it.
        m_ItemId = Utility.LoadString(_data[0]);
        itemIcon_oneSlot.gameObject.SetActive(false);
    }

    #region private method

    private void SetGetWayUI()
    {
        itemInfo.id = m_ItemId;
        itemInfo.lv = 0;
        itemInfo.count = 0;
        // Ids missing from the daily item table are marked Currency and skip straight to showing
        // the icon and base.In, with no source rows.
        if(GameAPI.Instance.GetMaster_Data_Daily().item_data.ContainsKey(m_ItemId))
        {
            itemInfo.type = ItemOneSlotType.Item;
            itemInfo.count = DataManager.Instance.GetPlayerItem(m_ItemId);

            item_Data = DataManager.Instance.GetItemData(m_ItemId);
        }
        else
        {
            itemInfo.type = ItemOneSlotType.Currency;
        }

        if(itemInfo.type == ItemOneSlotType.Item)
        {
            Item_OneSlot2 itemOneSlot = itemIcon_oneSlot.GetComponent<Item_OneSlot2>();
            if (itemInfo.type == ItemOneSlotType.Item)
            {
                if (DataManager.Instance.GetItemType(itemInfo.id) == 6 || DataManager.Instance.GetItemType(itemInfo.id) == 4)
                {
                    itemOneSlot.SetInfo(itemInfo.id, itemInfo.count, itemInfo.lv, itemInfo.type).EnableLongPressShowItemDetail();
                }
                else
                { 
                    itemOneSlot.SetInfo(itemInfo.id, itemInfo.count, itemInfo.type).EnableLongPressShowItemDetail();
                }
            }
            else if (itemInfo.type == ItemOneSlotType.Currency)
            {
                itemOneSlot.SetInfo(itemInfo.id, itemInfo.count, itemInfo.type);
            }
            else if (itemInfo.type == ItemOneSlotType.Exp)
            {
                itemOneSlot.SetInfo(itemInfo.id, itemInfo.count, itemInfo.type);
            }

            // Owning any count selects one title text and owning none selects the other.
            isHaveItem = DataManager.Instance.GetPlayerItem(m_ItemId) == 0 ? false : true;
            playerStageList = GameAPI.Instance.GetPlayer_Stage();
            // itemIcon_oneSlot is set again with count 0 and its count text hidden; the owned
            // amount is shown through amount_obj instead.
            itemIcon_oneSlot.SetInfo(m_ItemId, 0, ItemOneSlotType.Item).HideCountText();
            int amount = DataManager.Instance.GetPlayerItem(m_ItemId);
            title_text.text = isHaveItem ? Localization.GetString("016000047") : Localization.GetString("016000048");
            ObjValueManager.Instance.SetText(name_obj, Localization.GetString(item_Data.name.ToString()), Localization.GetString(item_Data.description_1));
            ObjValueManager.Instance.SetText(amount_obj, Localization.GetString("016000050"), amount.ToString());
            tip_text.text = Localization.GetString("016000049");
            // Fills both dictionaries first, since CreateList only reads them.
            SetGetWayList();
            CreateList();
        }
        itemIcon_oneSlot.gameObject.SetActive(true);
        base.In();
    }

    private void GetStageList(AreaType type,string areaID)
    {
        // If the player has records for the area, GetLastStage picks a stage; otherwise the area's
        // first listed stage is used.
        if(item_Data.stages.ContainsKey(areaID))
        {
            if (playerStageList.stage_data.ContainsKey(areaID))
            {
                stageList.Add((int)type, GetLastStage(areaID));
            }
            else
            {
                stageList.Add((int)type, new List<string>() { item_Data.stages[areaID][0] });
            }
        }
    }

    private void GetOtherList(GetWayType type,string id)
    {
        if (item_Data.get_way.ContainsKey(id))
            otherList.Add((int)type, GetOtherList(item_Data.get_way[id]));
    }

    /// <summary>
    /// The chain moves on to the gacha list request only on success.
    /// </summary>
    private void OnPlayerStage(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            GameAPI.Instance.Gacha_List(OnGachaList);
        }
    }

    private void OnGachaList(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            SetGetWayUI();
        }
        else
        {
            // A failed gacha request closes the popup.
            PanelManager.Instance.ClosePopPanel(PopPanelType.ItemGetWay);
        }
    }

    private void SetGetWayList()
    {
        // Only areas "1" and "2" are checked, stored under Normal and Elite.
        if (item_Data.stages != null)
        {
            GetStageList(AreaType.Normal, "1");
            GetStageList(AreaType.Elite, "2");
        }

        if (item_Data.get_way != null)
        {
            // get_way keys "2" to "5" map to Shop, Gacha, Challenge and Event in turn.
            GetOtherList(GetWayType.Shop, "2");
            GetOtherList(GetWayType.Gacha, "3");
            GetOtherList(GetWayType.Challenge, "4");
            GetOtherList(GetWayType.Event, "5");
        }
    }

    /// <summary>
    /// Walks the area's stages from the end and returns the last one that is in the player's
    /// records and for which OpenStageConfirm returns an empty string. With stages [a, b, c] where
    /// only a and b are recorded and both pass, b is chosen; when none qualify, the first stage is
    /// used.
    /// </summary>
    private List<string> GetLastStage(string area)
    {
        for (int i = item_Data.stages[area].Length - 1; i >= 0; i -= 1)
        {
            string stageID = item_Data.stages[area][i];

            // GetData(area) is reached only after GetStageList has confirmed the area exists in
            // the player's stage data.
            if (playerStageList.stage_data.GetData(area).stage.ContainsKey(stageID))
            {
                if (GameManager.Instance.OpenStageConfirm(stageID) == string.Empty)
                {
                    return new List<string>() { stageID };
                }
            }
        }

        return new List<string>() { item_Data.stages[area][0] };
    }

    private List<string> GetOtherList(string[] fromID)
    {
        List<string> getList = new List<string>();

        for (int i = 0; i < fromID.Length; i += 1)
        {
            getList.Add(fromID[i]);
        }

        return getList;
    }

    private void CreateList()
    {
        // Stage rows are spawned before other rows, and each passes its area key so GetWay_OneSlot
        // can check progress and pick its heading.
        foreach(int key in stageList.Keys)
        {
            GameObject obj = PoolManager.Instance.SpawnInList(GETWAY_ITEM_TAG, getWay_obj, m_getWayList);
            obj.GetComponent<GetWay_OneSlot>().SetGetWayInfo(stageList[key][0], GetWayType.Stage, key);
            obj.SetActive(true);
        }

        foreach(int key in otherList.Keys)
        {
            GameObject obj = PoolManager.Instance.SpawnInList(GETWAY_ITEM_TAG, getWay_obj, m_getWayList);
            // The dictionary key is the GetWayType value, cast back for the type and passed again
            // as the key.
            obj.GetComponent<GetWay_OneSlot>().SetGetWayInfo(otherList[key][0], (GetWayType)key, key);
            obj.SetActive(true);
        }
    }

    #endregion

    #region Button Event

    private void OnClickFunction(GameObject btn)
    {
        if(btn == close_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            PanelManager.Instance.ClosePopup(PopPanelType.ItemGetWay);
        }
    }

    #endregion
}
