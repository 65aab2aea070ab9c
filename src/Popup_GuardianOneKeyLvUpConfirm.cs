/*
 * Confirms a multi-level guardian upgrade. SetInfo receives the guardian ID, the target level and
 * four cost totals, then sums the stat gains over those levels at once. In shows the before and
 * after levels, pooled cost slots and stat rows once assets are preloaded. Confirm sends the
 * one-key request. On success, the server's final level is written, materials are deducted, stats
 * and the main panel are refreshed, and the popup closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using ENUM;

public class Popup_GuardianOneKeyLvUpConfirm : GamePanel
{
    public Text titleText;

    public Text itemCostTitleText;
    public GameObject costItemObj;

    public Text additionTitleText;
    public Text beforeLvText;
    public Text afterLvText;
    public GameObject additionObj;

    public GameObject closeBtnObj;
    public Text closeBtnText;

    public GameObject confirmBtnObj;
    public Text confirmBtnText;

    // Private Fileds

    private const int MAX_COST_ITEM_COUNT = 4;
    /// <summary>
    /// Pool keys for the cost slots and the stat rows; each list tracks the instances that OnOut
    /// returns.
    /// </summary>
    private const string COST_ITEM_OBJECT_TAG = "COST_ITEM_OBJECT_TAG";
    private const string ADDITION_OBJECT_TAG = "ADDITION_OBJECT_TAG";
    private List<GameObject> m_CostItemObjList = new List<GameObject>();
    private List<GameObject> m_AdditionObjList = new List<GameObject>();

    private string guardianId;

    private int finalLv;
    private int[] totalCostArray = new int[MAX_COST_ITEM_COUNT];

    /// <summary>
    /// Maps each stat type number to its total gain over all levels between the current and the
    /// target level.
    /// </summary>
    private Dictionary<int, float> stateAdditionDic = new Dictionary<int, float>();

    /// <summary>
    /// 要顯示的守護神 ID、一鍵升級的目標守護神等級、升級至該級數所需消費的內容陣列
    /// </summary>
    /// <param name="_data"></param>
    public override void SetInfo(params object[] _data)
    {
        // _data[2] must be an int[] of at least four entries (index 0 gold, 1 to 3 materials)
        // because CreateCostItemAndSetInfo reads four. CalculateAddition runs here, before In,
        // using the current level.
        this.guardianId = Utility.LoadString(_data[0]);
        this.finalLv = Utility.LoadInt(_data[1]);
        this.totalCostArray = (int[])(_data[2]);

        this.CalculateAddition();
    }

    public override void In()
    {
        RefreshUI();
        // The UI is filled first, but base.In waits until the preload finishes.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() => { base.In(); });
    }

    protected override void OnOut()
    {
        foreach (var t in m_AdditionObjList)
        {
            // Icon sprites are cleared before the rows go back to the pool.
            Utility.GetComponent<Image>(t, "Image").sprite = null;
        }
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ADDITION_OBJECT_TAG, m_AdditionObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(COST_ITEM_OBJECT_TAG, m_CostItemObjList);
    }

    #region Init

    private void Awake()
    {
        // Runs once per instance, so buttons and fixed labels are set a single time, not on every
        // open.
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
    }

    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("038000047");
        itemCostTitleText.text = Localization.GetString("038000048");
        additionTitleText.text = Localization.GetString("038000049");

        confirmBtnText.text = Localization.GetString("016000005");
        closeBtnText.text = Localization.GetString("005000037");
    }

    #endregion

    #region On Click Events

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == closeBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.GuardianOneKeyLvUpConfirm);
        }
        else if (clickedObj == confirmBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // The request carries the guardian ID string, and the result arrives in
            // OnPlayer_Guardian_Lv_Up.
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Guardian_One_Key_Lv_Up(guardianId, OnPlayer_Guardian_Lv_Up, true);
        }
    }

    #endregion

    /// <summary>
    /// Adds up the gain of every level from current + 1 to finalLv. It uses the same cycle as
    /// Popup_Guardian: level % 4, with 0 mapping to prop_4. For example, current 5 and target 8
    /// cover levels 6, 7 and 8, which give prop_2, prop_3 and prop_4. Repeated stat types add up,
    /// and a target at or below the current level leaves the dictionary empty.
    /// </summary>
    private void CalculateAddition()
    {
        int currentLv = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.GetData(guardianId).guardian_lv;

        stateAdditionDic.Clear();

        // 迴圈計算要升到幾等會有的各項加成屬性
        for (int currentGuardianLv = currentLv; currentGuardianLv < this.finalLv; currentGuardianLv++)
        {
            int nextGuardianLv = currentGuardianLv + 1;
            int nextStatus = nextGuardianLv % 4 == 0 ? 4 : nextGuardianLv % 4;
            int statusType = Utility.GetValue<int>(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().guardian_data.GetData(guardianId), "prop_" + nextStatus);

            float additionValueOnOneLv;

            // 注意 : Status > 5 的需要做額外處理
            if (statusType > 5)
            {
                // Stat types above 5 are stored as floats in the level table; the rest are read as
                // ints.
                additionValueOnOneLv = 100 * Utility.GetValue<CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat>(MonoBehaviourSingleton<DataManager>.Instance.GetGuardian_Lv_Data(nextGuardianLv), ((StatType)statusType).ToString()) / 100;
            }
            else
            {
                additionValueOnOneLv = Utility.GetValue<CodeStage.AntiCheat.ObscuredTypes.ObscuredInt>(MonoBehaviourSingleton<DataManager>.Instance.GetGuardian_Lv_Data(nextGuardianLv), ((StatType)statusType).ToString());
            }

            if (stateAdditionDic.ContainsKey(statusType))
            {
                stateAdditionDic[statusType] += additionValueOnOneLv;
            }
            else
            {
                stateAdditionDic.Add(statusType, additionValueOnOneLv);
            }
        }
    }

    #region Refresh UI

    private void RefreshUI()
    {
        SetLv();
        CreateCostItemAndSetInfo();
        CreateAdditionAndSetInfo();
    }

    private void SetLv()
    {
        int lv = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.GetData(guardianId).guardian_lv;

        beforeLvText.text = "Lv." + lv;
        afterLvText.text = "Lv." + this.finalLv;
    }

    private void CreateCostItemAndSetInfo()
    {
        for (int index = 0; index < MAX_COST_ITEM_COUNT; index++)
        {
            // Entries with zero cost get no slot.
            if (totalCostArray[index] == 0) { continue; }

            GameObject spawnedObject = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(COST_ITEM_OBJECT_TAG, costItemObj, m_CostItemObjList);

            // Index 0 : 金幣
            // Index 1 ~ 3 : 道具
            if (index == 0)
            {
                spawnedObject.GetComponent<Item_OneSlot2>().SetInfo(1.ToString(), totalCostArray[index], ItemOneSlotType.Currency).UsePreload();
            }
            else
            {
                spawnedObject.GetComponent<Item_OneSlot2>().SetInfo("glv_improver_" + index, totalCostArray[index], ItemOneSlotType.Item).EnableLongPressShowItemDetail().UsePreload();
            }

            spawnedObject.SetActive(true);
        }
    }

    private void CreateAdditionAndSetInfo()
    {
        // One row is made per stat type, in the dictionary's enumeration order.
        foreach (int statType in stateAdditionDic.Keys)
        {
            GameObject spawnedObject = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ADDITION_OBJECT_TAG, additionObj, m_AdditionObjList);
            Utility.GetComponent<Image>(spawnedObject, "Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + statType);
            Utility.GetComponent<Text>(spawnedObject, "Title_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(statType) + "：";
            Utility.GetComponent<Text>(spawnedObject, "Value_Text").text = " +" + MonoBehaviourSingleton<DataManager>.Instance.GetValueString(statType, stateAdditionDic[statType], true);
            var k = MonoBehaviourSingleton<DataManager>.Instance.GetValueString(statType, stateAdditionDic[statType], false);
            spawnedObject.SetActive(true);
        }
    }

    #endregion

    #region On Network Callback

    private void OnPlayer_Guardian_Lv_Up(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            int afterLv = finalLv;
            // When the server's final level differs from the client estimate, the server value is
            // used and the mismatch is logged as an error.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian_One_Key_Lv_Up().final_guardian_lv != finalLv)
            {
                Debug.LogError("Server 算可以升到 : " + MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian_One_Key_Lv_Up().final_guardian_lv + " 級，Client 算可以升到 : " + finalLv + " 級，先以 Server 的為主");
                afterLv = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian_One_Key_Lv_Up().final_guardian_lv;
            }
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.GetData(guardianId).guardian_lv = afterLv;

            // Starts at index 1, so only the three material entries are deducted in this loop.
            for (int index = 1; index < MAX_COST_ITEM_COUNT; index++)
            {
                MonoBehaviourSingleton<DataManager>.Instance.DeductPlayerItem("glv_improver_" + index, totalCostArray[index]);
            }

            foreach (string unitID in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.data_Dict.Keys)
            {
                MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(unitID);
            }

            // Runs after the new level is written, so recomputed stats and the main panel reflect
            // it.
            MonoBehaviourSingleton<DataManager>.Instance.SetGuardianStat();

            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Guardian_Main>(ENUM.GamePanelType.Guardian, PanelType.Main).RefreshStat();
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Guardian_Main>(ENUM.GamePanelType.Guardian, PanelType.Main).RefreshOneSlot();

            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.GuardianOneKeyLvUpConfirm);
        }
    }

    #endregion
}
