/*
 * Runs a pop-up where the player picks units from a sortable scrolling list, either to choose one
 * leader or to fill a five-slot party for Explore, SPParty, PvP, PvPDef or Cave modes. SetInfo
 * fixes the mode and loads the working party into partyList. In then fetches unit data from the
 * server and builds the list. Each slot click goes through OneSlotOnClickFunction, which toggles a
 * unit in or out of partyList. Party pages in party_scrol are named by zero-based party number,
 * while nowPartyIndex and the party_data keys are one-based. Pressing close_btn calls SetUnit,
 * which saves the choice through GameAPI and closes the pop-up once the server reports success, or
 * at once for Explore and an unchanged leader.
 */
using ElneRo;

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

public class Popup_SelectUnit : GamePanel
{
    public GameObject unit_oneSlot_obj;
    public GameObject Sort_obj;
    public GameObject partys_obj;
    public GameObject bottom_obj;
    public GameObject buttons_obj;
    public GameObject listRoot_obj;

    public GameObject close_btn;
    public GameObject sort_btn;
    public GameObject usingSort_btn;
    public GameObject powerSort_btn;
    public GameObject rareSort_btn;
    public GameObject lvSort_btn;
    public GameObject starSort_btn;
    public GameObject qualitySort_btn;
    public GameObject SortClose_btn;

    public Image scrolBg_image;

    public Text title_text;
    public Text partyNumber_text;
    public Text partyTip_text;
    public Text partyPower_text;

    public ScrollRect scroll_scrollRect;
    public InfiniteScroll party_scrol;

    /// <summary>
    /// Pool tag used both to spawn slots in sortByType and to return them in OnOut and before each
    /// re-sort.
    /// </summary>
    private readonly string UNIT_ONESLOT_OBJ_TAG = "UNIT_ONESLOT_OBJ";
    /// <summary>
    /// Live slot objects, each named after its unit id; ChangeParty parses these names and
    /// listRoot_obj.transform.Find looks slots up by them.
    /// </summary>
    private List<GameObject> m_unitObjList = new List<GameObject>();

    private ENUM.SelectType select_type;
    /// <summary>
    /// Working party of five unit ids, where 0 marks an empty slot. In party modes it can be the
    /// very array stored in party_data, since arrays are references, so edits reach the cached
    /// data.
    /// </summary>
    private int[] partyList = new int[5];
    /// <summary>
    /// One-based party number and the party_data key; the matching page in party_scrol is named
    /// with this value minus one.
    /// </summary>
    public int nowPartyIndex;
    private int memberCount;
    /// <summary>
    /// Leader picked so far, as a string id; on close it is compared with the stored leader to
    /// decide whether the server is called.
    /// </summary>
    private string leaderId;

    /// <summary>
    /// Party number used for PvP defense; its page must be named "5" because page names are
    /// zero-based.
    /// </summary>
    private int pvpDefenseIndex = 6;

    /// <summary>
    /// Hides the mode-specific parts and turns party scrolling back on, because PvPDef switches
    /// scrolling off and the next opening may be another mode.
    /// </summary>
    private void OnDisable()
    {
        partys_obj.SetActive(false);

        bottom_obj.SetActive(false);
        buttons_obj.SetActive(false);

        partyNumber_text.gameObject.SetActive(false);

        party_scrol.isCanScrol = true;
    }

    /// <summary>
    /// Routes all nine buttons to OnClickFunction, which tells them apart by reference, and fills
    /// the six sort labels from localization.
    /// </summary>
    void Start()
    {
        EventListener.Get(sort_btn).onClick = OnClickFunction;
        EventListener.Get(close_btn).onClick = OnClickFunction;
        EventListener.Get(SortClose_btn).onClick = OnClickFunction;
        EventListener.Get(usingSort_btn).onClick = OnClickFunction;
        EventListener.Get(powerSort_btn).onClick = OnClickFunction;
        EventListener.Get(rareSort_btn).onClick = OnClickFunction;
        EventListener.Get(lvSort_btn).onClick = OnClickFunction;
        EventListener.Get(starSort_btn).onClick = OnClickFunction;
        EventListener.Get(qualitySort_btn).onClick = OnClickFunction;

        Utility.GetComponent<Text>(usingSort_btn, "Btn_Text").text = Localization.GetString("036000042");
        Utility.GetComponent<Text>(powerSort_btn, "Btn_Text").text = Localization.GetString("036000043");
        Utility.GetComponent<Text>(rareSort_btn, "Btn_Text").text = Localization.GetString("036000044");
        Utility.GetComponent<Text>(lvSort_btn, "Btn_Text").text = Localization.GetString("036000045");
        Utility.GetComponent<Text>(starSort_btn, "Btn_Text").text = Localization.GetString("036000046");
        Utility.GetComponent<Text>(qualitySort_btn, "Btn_Text").text = Localization.GetString("036000047");
    }

    public override void In()
    {
        // Units are requested first and the list is built only in the success callback, so on
        // failure nothing is shown. Sizing and visibility read select_type, so SetInfo must
        // already have run.
        GameAPI.Instance.Player_Unit((isSuccess, errorCode, mobj) =>
        {
            if (isSuccess)
            {
                SetScrolSize();
                SetShowUI();
                CreateUnitList();
            }
        }, true);
    }

    protected override void OnOut()
    {
        // Returns every slot to the pool when the panel leaves.
        PoolManager.Instance.DespawnList(UNIT_ONESLOT_OBJ_TAG, m_unitObjList);
    }

    /// <summary>
    /// _data[0] must be an ENUM.SelectType, and Explore may take a five-id int[] as _data[1].
    /// Without that array, Explore starts as the player's leader plus four empty slots.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        select_type = (ENUM.SelectType)_data[0];

        // 職能社判斷
        if (select_type == ENUM.SelectType.Leader)
        {
            title_text.text = Localization.GetString("021000013");

            leaderId = GameAPI.Instance.GetPlayer_User_Info().userinfo_data.leader_unit;
        }
        else if (select_type == ENUM.SelectType.Explore)
        {
            title_text.text = Localization.GetString("026000053");

            partyList = _data.Length > 1 ? (int[])_data[1] : new int[] { GameAPI.Instance.GetPlayer_Me().user_data.leader_unit, 0, 0, 0, 0 };
        }
        else if (select_type == ENUM.SelectType.SPParty || select_type == ENUM.SelectType.PvP || select_type == ENUM.SelectType.Cave)
        {
            title_text.text = Localization.GetString("026000054");

            SetPartyInfo(Localization.GetString("026000050"), GameAPI.Instance.GetPlayer_Party().use_party);
            // Passes the zero-based page of the current party; the scroll reports later page
            // changes back through ChangeParty.
            party_scrol.SetInfo(ChangeParty, new object[] { nowPartyIndex - 1, 5 });
        }
        else if (select_type == ENUM.SelectType.PvPDef)
        {
            title_text.text = Localization.GetString("025000022");

            // Renames the content's second child to the defense page name so that SetParty's Find
            // and name check both match it.
            party_scrol.transform.GetChild(0).GetChild(1).name = (pvpDefenseIndex - 1).ToString();

            party_scrol.isCanScrol = false;

            SetPartyInfo(Localization.GetString("025000032"), pvpDefenseIndex);
            SetParty(pvpDefenseIndex);
        }

        // Leader mode has no party, so power is shown only for the other modes.
        if (select_type != ENUM.SelectType.Leader)
        {
            SetPartyPower();
        }
    }

    #region Set UI

    private void SetScrolSize()
    {
        Vector2 tmp = scrolBg_image.GetComponent<RectTransform>().sizeDelta;
        // Leader and Explore get the taller background height of 716, all other modes 537.
        tmp.y = (select_type == ENUM.SelectType.Leader || select_type == ENUM.SelectType.Explore ? 716 : 537);

        scrolBg_image.GetComponent<RectTransform>().sizeDelta = tmp;
    }

    /// <summary>
    /// Takes the id array straight from party_data, so this key must exist, then recounts the
    /// members.
    /// </summary>
    private void SetPartyInfo(string tip_text, int useParty)
    {
        partyTip_text.text = tip_text;

        nowPartyIndex = useParty;
        partyList = GameAPI.Instance.GetPlayer_Party().party_data[nowPartyIndex.ToString()];

        memberCount = CheckPartyMemberCount();
    }

    void SetShowUI()
    {
        // 出隊用
        partys_obj.SetActive(select_type != ENUM.SelectType.Leader);

        // SP Stage -> 不能出現編號，Pvp -> 編號無作用
        bottom_obj.SetActive(select_type == ENUM.SelectType.SPParty || select_type == ENUM.SelectType.PvPDef ||
                             select_type == ENUM.SelectType.PvP || select_type == ENUM.SelectType.Cave);

        // Party buttons and the party number appear only in SPParty, PvP and Cave, the modes that
        // page through parties.
        buttons_obj.SetActive(select_type == ENUM.SelectType.SPParty || select_type == ENUM.SelectType.PvP || select_type == ENUM.SelectType.Cave);

        // party num
        partyNumber_text.gameObject.SetActive(select_type == ENUM.SelectType.SPParty || select_type == ENUM.SelectType.PvP || select_type == ENUM.SelectType.Cave);

        // The number text must be activated before this call, because SetPartyNumber writes only
        // when it is active.
        SetPartyNumber();
        SetMemberCount();
    }

    void SetPartyNumber()
    {
        if (partyNumber_text.gameObject.activeSelf)
        {
            partyNumber_text.text = Localization.GetString("025000036", nowPartyIndex);
        }
    }

    /// <summary>
    /// Sums the power of each non-empty slot. For example, ids [12, 7, 0, 0, 0] with powers 1500
    /// and 900 show 2400 after the localized label.
    /// </summary>
    void SetPartyPower()
    {
        int power_count = 0;

        for(int index = 0; index < partyList.Length; index++)
        {
            if (partyList[index] != 0)
            {
                // 代拿part隊伍裡的array
                power_count += (int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(partyList[index].ToString()).power;
            }
        }

        partyPower_text.text = Localization.GetString("036000119") + power_count.ToString();
    }
    #endregion

    /// <summary>
    /// party_scrol calls this with a zero-based page, so party index+1 is loaded. Every slot's
    /// in-use mark is then refreshed from its id-named object.
    /// </summary>
    void ChangeParty(int index)
    {
        SetParty(index + 1);

        // update UI
        for (int index_1 = 0; index_1 < m_unitObjList.Count; index_1++)
        {
            string id = m_unitObjList[index_1].name;

            m_unitObjList[index_1].GetComponent<Unit_OneSlot>().SetUse(int.Parse(id));
        }
    }


    /// <summary>
    /// 設定隊伍
    /// </summary>
    /// <param name="index">Index.</param>
    void SetParty(int index)
    {
        // index is one-based and selects page index-1. A missing party_data key yields empty ids,
        // and a frame is redrawn only when its ID differs.
        string index_str = index.ToString();

        for (int index_1 = 0; index_1 < 5; index_1++)
        {
            string get_data = GameAPI.Instance.GetPlayer_Party().party_data.ContainsKey(index_str) ? GameAPI.Instance.GetPlayer_Party().party_data[index_str][index_1].ToString() : string.Empty;

            if (party_scrol.transform.GetChild(0).Find((index - 1).ToString()).GetChild(index_1).GetComponent<CharacterFrame>().ID != get_data)
            {
                party_scrol.transform.GetChild(0).Find((index - 1).ToString()).GetChild(index_1).GetComponent<CharacterFrame>().SetInfo(get_data);
            }
        }

        // The party becomes current only when this page is the content's second child. Then
        // nowPartyIndex, partyList (or the leader plus four empty slots), the number, the count,
        // the list marks and the power are all refreshed.
        if (party_scrol.transform.GetChild(0).GetChild(1).name == (index - 1).ToString())
        {
            nowPartyIndex = int.Parse(party_scrol.transform.GetChild(0).GetChild(1).name) + 1;
            partyList = GameAPI.Instance.GetPlayer_Party().party_data.ContainsKey(index_str) ? GameAPI.Instance.GetPlayer_Party().party_data[index_str] : new int[] { GameAPI.Instance.GetPlayer_Me().user_data.leader_unit, 0, 0, 0, 0 };

            SetPartyNumber();
            memberCount = CheckPartyMemberCount();
            SetMemberCount();

            UpdateUnitList();
            SetPartyPower();
        }
    }

    /// <summary>
    /// Toggles a unit: an id already in slot i clears that slot to 0, and a new id goes into the
    /// first empty slot. For example, [12, 7, 0, 0, 0] with id 3 gives [12, 7, 3, 0, 0], and then
    /// clicking 7 gives [12, 0, 3, 0, 0]. A new id with a full party shows a toast and leaves
    /// partyList as it was.
    /// </summary>
    void SetUnitInParty(int id)
    {
        int index = CheckUnitInParty(id);

        int partySpace = index == -1 ? GetPartySpace() : index;

        //如果超出隊伍範圍
        if (partySpace == -1)
        {
            PanelManager.Instance.ShowToastMessage(Localization.GetString("2912"), 1.0f);
            return;
        }

        partyList[partySpace] = index == -1 ? id : 0;

        // 換人or插入隊伍！
        if (index == -1)
        {
            // The slot receives the slot's new value: the id when the unit is added, 0 when it is
            // removed.
            listRoot_obj.transform.Find(id.ToString()).GetComponent<Unit_OneSlot>().UseAnimation(partyList[partySpace]);
        }
        else
        {
            listRoot_obj.transform.Find(id.ToString()).GetComponent<Unit_OneSlot>().UseAnimation(partyList[partySpace]);
        }
    }

    void ResetParty()
    {
        // Packs the non-empty ids to the front, in order, into a new array; [12, 0, 3, 0, 0]
        // becomes [12, 3, 0, 0, 0]. Exactly five slots are read, and the new array is no longer
        // the party_data entry.
        int[] tmpParty = new int[5];

        int index = 0;

        for(int i = 0; i < 5; i++)
        {
            if(partyList[i] != 0)
            {
                tmpParty[index] = partyList[i];
                index++;
            }
        }

        partyList = tmpParty;
    }

    int CheckPartyMemberCount()
    {
        int count = 0;

        for (int i = 0; i < partyList.Length; i++)
        {
            if (partyList[i] != 0)
            {
                count++;
            }
        }

        return count;
    }

    private void SetMemberCount()
    {
        // Shows the count as "n / 5". A full party switches the value text and its outline to a
        // separate color pair; any other count uses the default pair.
        ObjValueManager.Instance.SetText(partys_obj, Localization.GetString("026000048"), memberCount.ToString() + " / 5");

        string color1 = string.Empty;
        string color2 = string.Empty;

        if (memberCount == 5)
        {
            color1 = "A81717FF";
            color2 = "FFD9CDFF";
        }
        else
        {
            color1 = "FFFFFFFF";
            color2 = "000000FF";
        }
        Utility.GetComponent<Text>(partys_obj, "Value_Text").color = Utility.HexToColor(color1);
        Utility.GetComponent<Text>(partys_obj, "Value_Text").GetComponent<BetterOutline>().effectColor = Utility.HexToColor(color2);
    }

    public bool CheckIsExploring(int unit_id)
    {
        // True when the unit's id, as a string, appears in the current explore list.
        return (System.Array.IndexOf(GameAPI.Instance.GetExplore_Get_Explore_List().unit_id_list, unit_id.ToString()) > -1);
    }

    /// <summary>
    /// 檢查該卡是否在隊伍內
    /// </summary>
    /// <returns>The unit in party.</returns>
    /// <param name="unitId">Unit identifier.</param>
    public int CheckUnitInParty(int unitId)
    {
        for (int index = 0; index < partyList.Length; index++)
        {
            if (partyList[index] == unitId)
            {
                return index;
            }
        }

        return -1;
    }

    /// <summary>
    /// 檢查隊伍位置還有空位嗎
    /// </summary>
    /// <returns>The party space.</returns>
    int GetPartySpace()
    {
        for (int index = 0; index < partyList.Length; index++)
        {
            if (partyList[index] == 0)
            {
                return index;   //還有空位
            }
        }

        return -1;  //沒空了
    }

    #region Update
    void SetUnit()
    {
        // An unchanged leader matches none of the middle branches and falls to the last else,
        // which only closes. SPParty, PvP and Cave upload all party data and wait for two
        // callbacks. Explore hands partyList to the special-stage bottom panel and closes. PvPDef
        // uploads only the defense party. If the server call fails, the pop-up stays open.
        if (select_type == ENUM.SelectType.Leader && GameAPI.Instance.GetPlayer_User_Info().userinfo_data.leader_unit != leaderId)
        {
            GameAPI.Instance.Player_Set_Leader(int.Parse(leaderId), OnPlayer_Set_Leader, false, int.Parse(leaderId));
        }
        else if (select_type == ENUM.SelectType.SPParty || select_type == ENUM.SelectType.PvP || select_type == ENUM.SelectType.Cave)
        {
            GameAPI.Instance.Player_Set_Party_All(GameAPI.Instance.GetPlayer_Party().party_data, nowPartyIndex, OnPlayer_Set_Party_All);
        }
        else if (select_type == ENUM.SelectType.Explore)
        {
            // set party
            PanelManager.Instance.GetPanelScript<SPStage_Bottom>(ENUM.GamePanelType.SPStage, ENUM.PanelType.Bottom).UpdateParty(nowPartyIndex, partyList);

            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.SelectUnit);
        }
        else if (select_type == ENUM.SelectType.PvPDef)
        {
            GameAPI.Instance.Player_Set_Party(pvpDefenseIndex, partyList, OnPlayer_Set_Party);
        }
        else
        {
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.SelectUnit);
        }
    }
    #endregion
    #region Unit List
    void CreateUnitList()
    {
        // First build: sorts in using order and passes true so that the panel's base In runs once
        // the list is filled.
        sortByType((int)ENUM.SortUnitType.Using, true);
    }

    protected override void OnIn()
    {
        // Starts the list at the top, since 1 is the top for a vertical normalized position.
        scroll_scrollRect.verticalNormalizedPosition = 1.0f;
    }

    /// <summary>
    /// 更新6隊的list！
    /// </summary>
    void UpdateUnitList()
    {
        // Refreshes each slot's party mark after the current party changes.
        for (int i = 0; i < m_unitObjList.Count; i++)
        {
            m_unitObjList[i].GetComponent<Unit_OneSlot>().SetPartyUnit();
        }
    }
    #endregion
    #region Lobby
    private void SortControl(Vector3 size, bool isOpen, Ease ease)
    {
        // Scales the sort menu to size over 0.25 seconds: (1,1,1) with OutBack to open it, (0,0,0)
        // with InBack to close it.
        var sequence = DOTween.Sequence();

        sequence.Append(Sort_obj.GetComponent<RectTransform>().DOScale(size, 0.25f).SetEase(ease));
    }
    #endregion

    #region Callback

    private void OnPlayer_Set_Leader(bool isSuccess, int errorCode, object user_data)
    {
        if (isSuccess)
        {
            // Stores the string read from the callback data as the leader, passes "UpdateLeader"
            // and leaderId to the PlayerInfo pop-up, then closes.
            GameAPI.Instance.GetPlayer_User_Info().userinfo_data.leader_unit = Utility.LoadString(user_data);

            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.PlayerInfo, new object[] { "UpdateLeader", leaderId });

            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.SelectUnit);
        }
    }

    /// <summary>
    /// Second step of a party save: after the refreshed party data arrives, SPParty updates the
    /// special-stage bottom panel and Cave updates its main panel; PvP only closes.
    /// </summary>
    private void OnPlayer_Party(bool isSuccess, int errorCode, object user_data)
    {
        if (isSuccess)
        {
            if (select_type == ENUM.SelectType.SPParty)
            {
                PanelManager.Instance.GetPanelScript<SPStage_Bottom>(ENUM.GamePanelType.SPStage, ENUM.PanelType.Bottom).UpdateParty(nowPartyIndex, partyList);
            }
            else if (select_type == ENUM.SelectType.Cave)
            {
                PanelManager.Instance.GetPanelScript<Cave_Main>(ENUM.GamePanelType.Cave, ENUM.PanelType.Main).SetPartyInfo();
            }

            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.SelectUnit);
        }
    }

    void OnPlayer_Set_Party(bool isSuccess, int errorCode, object user_data)
    {
        if (isSuccess)
        {
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.SelectUnit);
        }
    }

    void OnPlayer_Set_Party_All(bool isSuccess, int errorCode, object user_data)
    {
        // First step of a party save: on success, party data is fetched again before
        // OnPlayer_Party closes the pop-up.
        if (isSuccess)
        {
            GameAPI.Instance.Player_Party(OnPlayer_Party);
        }
    }
    #endregion
    #region Extern
    public void OnClickFunction(GameObject btn)
    {
        // Close saves through SetUnit rather than closing directly; the sort buttons rebuild the
        // list in a new order.
        if (btn == close_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            SetUnit();
        }
        else if (btn == sort_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            SortControl(new Vector3(1, 1, 1), true, Ease.OutBack);
        }
        else if (btn == usingSort_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            sortByType((int)ENUM.SortUnitType.Using);
        }
        else if (btn == powerSort_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            sortByType((int)ENUM.SortUnitType.Power);
        }
        else if (btn == rareSort_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            sortByType((int)ENUM.SortUnitType.Rarity);
        }
        else if (btn == lvSort_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            sortByType((int)ENUM.SortUnitType.Level);
        }
        else if (btn == starSort_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            sortByType((int)ENUM.SortUnitType.Quality);
        }
        else if (btn == qualitySort_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            sortByType((int)ENUM.SortUnitType.Quantity);
        }
        else if (btn == SortClose_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            SortControl(new Vector3(0, 0, 0), true, Ease.InBack);
        }
    }
    /// <summary>
    /// Rebuilds the whole list: current slots go back to the pool, then one slot is spawned per id
    /// in DataManager's order and named by its id. After the last slot, the first build also runs
    /// base.In, and the view jumps to the top. With an empty sorted list the loop body never runs,
    /// so neither step happens.
    /// </summary>
    void sortByType(int type, bool inaction = false)
    {
        //先將panel上的oneSlot丟到pool
        PoolManager.Instance.DespawnList(UNIT_ONESLOT_OBJ_TAG, m_unitObjList);
        int count = 0;
        List<string> refreshlist = DataManager.Instance.SortUnitByType(type);

        //依照排好的refreshlist順序Instance UI
        foreach (var unitid in refreshlist)
        {
            GameObject tmpUnit = PoolManager.Instance.SpawnInList(UNIT_ONESLOT_OBJ_TAG, unit_oneSlot_obj, m_unitObjList);
            tmpUnit.GetComponent<Unit_OneSlot>().SetInfo(int.Parse(unitid), nowPartyIndex, select_type, OneSlotOnClickFunction);
            tmpUnit.name = unitid;
            tmpUnit.SetActive(true);

            count++;

            if (count == DataManager.Instance.SortUnitByType(type).Count)
            {
                if(inaction)
                {
                    // 確認visible用
                    base.In();
                }

                scroll_scrollRect.verticalNormalizedPosition = 1.0f;
            }
        }
    }

    public void OneSlotOnClickFunction(int id)
    {
        // Leader mode marks the new pick on both the old and the new leader slot. Explore ignores
        // units already exploring, then toggles, packs and recounts the party. Party modes toggle
        // and pack, store the result as the current party, and let SetParty redraw frames and
        // power.
        switch (select_type)
        {
            case ENUM.SelectType.Leader:
                if (int.Parse(leaderId) != id)
                {
                    listRoot_obj.transform.Find(leaderId).GetComponent<Unit_OneSlot>().SetLeader(id.ToString());
                    listRoot_obj.transform.Find(id.ToString()).GetComponent<Unit_OneSlot>().SetLeader(id.ToString());

                    leaderId = id.ToString();
                }
                break;

            case ENUM.SelectType.Explore:
                if (!CheckIsExploring(id))
                {
                    SetUnitInParty(id);
                    ResetParty();
                    memberCount = CheckPartyMemberCount();
                    SetMemberCount();

                    listRoot_obj.transform.Find(id.ToString()).GetComponent<Unit_OneSlot>().SetExploreUnit(id.ToString());
                }
                break;

            case ENUM.SelectType.SPParty:
            case ENUM.SelectType.PvP:
            case ENUM.SelectType.PvPDef:
            case ENUM.SelectType.Cave:
                SetUnitInParty(id);
                ResetParty();

                // ResetParty created a new array, so this entry must be reassigned for SetParty
                // and the later upload to see the change.
                GameAPI.Instance.GetPlayer_Party().party_data[nowPartyIndex.ToString()] = partyList;

                SetParty(nowPartyIndex);

                listRoot_obj.transform.Find(id.ToString()).GetComponent<Unit_OneSlot>().SetPartyUnit();
                break;
        }
    }
    #endregion
}
