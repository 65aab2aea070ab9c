/*
 * Confirms raising the blessing level of one exploration area, paid either with the level-up item
 * or with quartz. SetInfo takes the area key and the calling FieldArea_OneSlot. CalculateData then
 * reads the player's current level and the master data, and RefreshUI draws the current and
 * next-level bonuses and both costs. Each pay button checks the balance against the next level's
 * cost and sends the level-up request; on success it bumps the cached map_lv, recalculates,
 * redraws and refreshes the calling slot. While a request is pending, waitingServerResponse makes
 * every button, close included, ignore clicks.
 */
using UnityEngine;
using ElneRo;
using UnityEngine.UI;
using System.Linq;

public class Popup_ExploreBlessingLvUpConfirm : GamePanel
{
    public GameObject closeBtnObj;
    public GameObject itemCostConfrimBtnObj;
    public GameObject quartzCostConfrimBtnObj;
    public GameObject arrowImageObj; // 箭頭
    public GameObject infoObj; // 資訊
    public Image blessingImage; // 祈願圖片
    public Text titleText;
    public Text choiceTitleText;
    public Text itemCostPlayerHaveAmountText; // 祈願卷持有數量
    public Text blessingLvText; // 祈願等級
    public Text nextLvTitleText;
    public Text blessingTitleText; // 祈願標題
    public Text beforeAdditionText; // 提升 XX% 前
    public Text afterAdditionText; // 提升 XX% 後
    public Text finalAdditionText; // 提升 XX% 最終

    /// <summary>
    /// Set by SetInfo from _data[0] and _data[1]; the slot is refreshed after each successful
    /// level-up.
    /// </summary>
    string fieldAreaKey;
    FieldArea_OneSlot targetOneSlotScript;
    /// <summary>
    /// True when the player's map_lv is at or above the last key of explore_level_data; both pay
    /// buttons then do nothing beyond the click sound.
    /// </summary>
    bool isMaxLv; // 是否滿等

    #region Master & Player data
    private APIClass.Master_Data_Seldom.Explore_Data explore_data; // 查找某個國度的資訊
    private APIClass.Master_Data_Seldom.Explore_Level_Data explore_level_data; // 等級資訊
    /// <summary>
    /// Assigned only in RefreshUI when not at max level, and read by the click handlers, so
    /// RefreshUI must run after each CalculateData.
    /// </summary>
    private APIClass.Master_Data_Seldom.Explore_Level_Data nextLv_explore_level_data; // 等級資訊 - 下個等級
    private APIClass.Explore_Get_Explore_List.Explore_Data player_explore_data;
    #endregion

    bool waitingServerResponse; // 是否正在等待 server 回應

    #region INITIAL

    void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    public override void SetInfo(params object[] _data)
    {
        fieldAreaKey = Utility.LoadString(_data[0]);
        targetOneSlotScript = (FieldArea_OneSlot)_data[1];

        // Cleared here so that a new opening is not blocked by a flag left over from an earlier
        // request.
        waitingServerResponse = false;
        CalculateData();
        RefreshUI();
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        EventListener.Get(itemCostConfrimBtnObj).onClick = OnClickFunction;
        EventListener.Get(quartzCostConfrimBtnObj).onClick = OnClickFunction;
    }

    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("034000026"); // 消耗
        choiceTitleText.text = Localization.GetString("034000027"); // 請選擇強化所需資材
        nextLvTitleText.text = Localization.GetString("034000045"); // 強化後等級
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        // Swallows every click, close included, until the pending level-up callback runs.
        if (waitingServerResponse)
        {
            return;
        }

        if (clickedObj == closeBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ExploreBlessingLvUpConfirm);
        }
        else if (clickedObj == itemCostConfrimBtnObj) // 祈願卷 - 強化
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            if (isMaxLv == false)
            {
                // Compares the held count of CONST.EXPLORE_LV_UP_ITEM_ID with the next level's
                // item_cost; for example, holding 3 against a cost of 5 opens the item-source
                // popup instead.
                if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(CONST.EXPLORE_LV_UP_ITEM_ID) >= nextLv_explore_level_data.item_cost)
                {
                    waitingServerResponse = true;
                    // The second argument is true here to pay with the item; the quartz button
                    // passes false.
                    MonoBehaviourSingleton<GameAPI>.Instance.Explore_Explore_Lv_Up(fieldAreaKey, true, (isSuccess, errorCode, userData) =>
                    {
                        if (isSuccess)
                        {
                            // 更新 Player data
                            MonoBehaviourSingleton<GameAPI>.Instance.GetExplore_Get_Explore_List().explore_data.GetData(fieldAreaKey).map_lv++;
                            // Runs before RefreshUI replaces nextLv_explore_level_data, so the
                            // deducted amount is the cost of the level just bought.
                            MonoBehaviourSingleton<DataManager>.Instance.DeductPlayerItem(CONST.EXPLORE_LV_UP_ITEM_ID, nextLv_explore_level_data.item_cost);
                            CalculateData();
                            RefreshUI();
                            targetOneSlotScript.RefreshUI();
                        }
                        // Reset on failure too, so the buttons respond again whatever the server
                        // answered.
                        waitingServerResponse = false;
                    });
                }
                else
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemGetWay, new object[] { CONST.EXPLORE_LV_UP_ITEM_ID, false });
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ItemGetWay);
                }
            }
        }
        else if (clickedObj == quartzCostConfrimBtnObj) // 星石 - 強化
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            if (isMaxLv == false)
            {
                // Checks total quartz against the next level's quartz_cost; when short, a message
                // offering to buy quartz is shown.
                if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz() >= nextLv_explore_level_data.quartz_cost)
                {
                    waitingServerResponse = true;
                    MonoBehaviourSingleton<GameAPI>.Instance.Explore_Explore_Lv_Up(fieldAreaKey, false, (isSuccess, errorCode, userData) =>
                    {
                        if (isSuccess)
                        {
                            // Raises the locally cached level so that CalculateData picks up the
                            // new level without refetching the list.
                            MonoBehaviourSingleton<GameAPI>.Instance.GetExplore_Get_Explore_List().explore_data.GetData(fieldAreaKey).map_lv++;
                            CalculateData();
                            RefreshUI();
                            targetOneSlotScript.RefreshUI();
                        }
                        waitingServerResponse = false;
                    });
                }
                else
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
                }
            }
        }
    }
    #endregion

    #region Module function
    private void CalculateData()
    {
        player_explore_data = MonoBehaviourSingleton<GameAPI>.Instance.GetExplore_Get_Explore_List().explore_data.GetData(fieldAreaKey);

        explore_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().explore_data.GetData(fieldAreaKey);
        // Master level rows are keyed by the level number as a string.
        explore_level_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().explore_level_data.GetData(player_explore_data.map_lv.ToString());
        int player_explore_data_map_lv = player_explore_data.map_lv;
        // The level cap is the last key of explore_level_data parsed to int; for example, keys "1"
        // to "10" make level 10 the cap.
        int master_explore_level_data_last_key = Utility.LoadInt(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().explore_level_data.data_Dict.Keys.Last());
        isMaxLv = player_explore_data_map_lv >= master_explore_level_data_last_key;


    }

    private void RefreshUI()
    {
        // At max level only the final bonus is shown, and the before/after bonuses, the arrow and
        // the next-level title are hidden.
        finalAdditionText.gameObject.SetActive(isMaxLv);
        nextLvTitleText.gameObject.SetActive(!isMaxLv);
        beforeAdditionText.gameObject.SetActive(!isMaxLv);
        afterAdditionText.gameObject.SetActive(!isMaxLv);
        arrowImageObj.SetActive(!isMaxLv);
        // The held item count is refreshed on every redraw, so it shows the deduction after a
        // purchase.
        itemCostPlayerHaveAmountText.text = string.Format(Localization.GetString("030000033"), MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(CONST.EXPLORE_LV_UP_ITEM_ID));

        if (isMaxLv)
        {
            // At max level the info block is grayed out and the current bonus is shown as the
            // final value.
            Utility.SetColor(infoObj.transform, Color.gray);
            finalAdditionText.text = string.Format(Localization.GetString("034000015"), explore_level_data.addition_value);
        }
        else
        {
            Utility.SetColor(infoObj.transform, Color.white);
            // Reads the row for the level above map_lv; for example, at level 4 the row "5"
            // supplies the after bonus and both costs, and the title shows Lv.5.
            nextLv_explore_level_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().explore_level_data.GetData((player_explore_data.map_lv + 1).ToString());
            blessingImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(explore_data.blessing_img);
            blessingLvText.text = "Lv." + (player_explore_data.map_lv + 1);
            blessingTitleText.text = Localization.GetString(explore_data.name);
            beforeAdditionText.text = string.Format(Localization.GetString("034000015"), explore_level_data.addition_value);
            afterAdditionText.text = string.Format(Localization.GetString("034000015"), nextLv_explore_level_data.addition_value);
            Utility.GetComponent<Text>(itemCostConfrimBtnObj, "Text").text = Localization.GetString("036000066") + "\n" + nextLv_explore_level_data.item_cost;
            Utility.GetComponent<Text>(quartzCostConfrimBtnObj, "Text").text = Localization.GetString("036000066") + "\n" + nextLv_explore_level_data.quartz_cost;
        }
    }

    #endregion
}
