/*
 * A popup that trades quartz for gold, either as one purchase or as a batch of up to ten. In
 * queries today's purchase state first. ResetUI then pulls the counts, the VIP limit and the price
 * of the next step from the query result and master data. It fills the labels and restyles the
 * single-purchase button according to whether the free purchase is still available. Clicks on
 * either charge button go through the daily-limit and quartz checks before PlayerBuyGold sends the
 * request. On success, PlayerBuyGold re-requests player and quartz data, shows the obtained gold
 * and closes the popup. Prices are looked up per purchase index, so a batch cost is summed step by
 * step.
 */
using ElneRo;
using ENUM;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Popup_BuyGold : GamePanel
{
    public GameObject closeBtn;
    public GameObject mainInfoObj;
    public GameObject bottomInfoObj;
    public GameObject chargeOneBtn;
    public GameObject chargeMultipleBtn;
    public Text titleText;

    private readonly Color FREE_CHARGE_USED_COLOR = new Color(215f / 255, 69f / 255, 42f / 255);
    private readonly Color FREE_CHARGE_UNUSED_COLOR = new Color(249f / 255, 234f / 255, 189f / 255);
    /// <summary>
    /// Upper bound on a batch. The batch size is this value or the remaining daily count, whichever
    /// is smaller.
    /// </summary>
    private const int MAX_CHARGE_TIME = 10;

    private int playerQuartz { get { return DataManager.Instance.GetPlayerTotalQuartz(); } }    //玩家持有charge點數
    private int chargeOneTimeCost;                                                              //此階段一次充值消耗石頭
    private int chargeOneTimeGetGold;                                                           //此階段一次充值可獲得金額
    private int dayAlreadyChargeTimes;                                                          //今日已充值次數
    private int dayChargeMaxTimes;                                                              //今日最大充值次數
    private int chargeMultipleTimes;                                                            //多次充值的次數
    private int vipLv;                                                                          //vip等級
    private bool freeChargeUsed;                                                                //是否使用過免費購買
    /// <summary>
    /// A format string with one placeholder for the purchase count. It is set in Awake and reused
    /// by ResetUI afterwards.
    /// </summary>
    private string CHARGE_STRING;

    /// <summary>
    /// Drives the VIP redirect on both charge buttons, the hint colors and the limit label on both
    /// buttons.
    /// </summary>
    private bool outOfDayChargeMaxTimes { get { return dayAlreadyChargeTimes == dayChargeMaxTimes; } }

    private void Awake()
    {
        RegisterBtnEvent();
        SetUILocalizationLabel();
    }

    //設置service配置的文字
    private void SetUILocalizationLabel()
    {
        CHARGE_STRING = Localization.GetString("018000002");
        titleText.text = Localization.GetString("018000004");
        mainInfoObj.GetComponent<Text>("Exchange/Hint/Text").text = Localization.GetString("018000008");
        mainInfoObj.GetComponent<Text>("Title_Text").text = Localization.GetString("018000007");
        bottomInfoObj.GetComponent<Text>("Right/Hint/Title_Text").text = Localization.GetString("018000006");
        // These starting labels are overwritten by ResetUI after each successful query.
        bottomInfoObj.GetComponent<Text>("Left/Charge_Btn/Text").text = string.Format(CHARGE_STRING, 1);
        bottomInfoObj.GetComponent<Text>("Right/Charge_Btn/Text").text = string.Format(CHARGE_STRING, MAX_CHARGE_TIME);        
    }

    //註冊按鈕們的觸發事件
    private void RegisterBtnEvent()
    {
        EventListener.Get(closeBtn).onClick = OnClickFunction;
        EventListener.Get(chargeOneBtn).onClick = OnClickFunction;
        EventListener.Get(chargeMultipleBtn).onClick = OnClickFunction;
    }

    //每次開啟時都更新資料並取回上次結算結果
    public override void In()
    {
        // base.In runs only after a successful query, so the panel is never shown with stale or
        // unset fields.
        GameAPI.Instance.Player_Query_Buy_Gold((isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
            {
                ResetUI();
                base.In();
            }
        });
    }

    //設定api回傳的參數
    private void SetBuyGoldRelatedVarible()
    {
        var player_Query_Buy_Gold = GameAPI.Instance.GetPlayer_Query_Buy_Gold();
        // The price row for the next purchase, keyed by today's count plus one. For example, after
        // 3 purchases the "4" row supplies cost_dia and money.
        var money_charge_data = GameAPI.Instance.GetMaster_Data_Seldom().money_charge_data.GetData((player_Query_Buy_Gold.buy_gold_count.buy_gold_count + 1).ToString());
        vipLv = Utility.LoadInt(player_Query_Buy_Gold.buy_gold_count.vip_level);
        // A first_buy_free value of 0 marks the free purchase as used; any other value means it is
        // still available.
        freeChargeUsed = player_Query_Buy_Gold.buy_gold_count.first_buy_free == 0;
        dayAlreadyChargeTimes = player_Query_Buy_Gold.buy_gold_count.buy_gold_count;
        dayChargeMaxTimes = GameAPI.Instance.GetMaster_Data_Seldom().vip_data.GetData(vipLv.ToString()).gold_buy_count;
        chargeOneTimeCost = money_charge_data.cost_dia;
        chargeOneTimeGetGold = money_charge_data.money;
        // Batch size is the smaller of MAX_CHARGE_TIME and the remaining count. With a maximum of
        // 20 and 3 used, 17 is capped to 10. With 15 used it is 5, and at the limit it is 0.
        chargeMultipleTimes = dayChargeMaxTimes - dayAlreadyChargeTimes >= MAX_CHARGE_TIME ? MAX_CHARGE_TIME : dayChargeMaxTimes - dayAlreadyChargeTimes;
    }

    //設定此購買此畫面下UI將顯示的內容
    private void ResetUI()
    {
        SetBuyGoldRelatedVarible();
        mainInfoObj.GetComponent<Text>("Exchange/Quartz/Text").text = chargeOneTimeCost.ToString();
        mainInfoObj.GetComponent<Text>("Exchange/Gold/Text").text = chargeOneTimeGetGold.ToString();
        // Left label, chosen in this order: the limit text when out of purchases, then the
        // one-purchase text once the free purchase is used, otherwise the free-purchase text.
        bottomInfoObj.GetComponent<Text>("Left/Charge_Btn/Text").text = outOfDayChargeMaxTimes ? Localization.GetString("015000001") : freeChargeUsed ? string.Format(CHARGE_STRING, 1) : Localization.GetString("018000011");
        bottomInfoObj.GetComponent<Text>("Right/Hint/Title_Text").color = outOfDayChargeMaxTimes ? FREE_CHARGE_USED_COLOR : FREE_CHARGE_UNUSED_COLOR;
        bottomInfoObj.GetComponent<Text>("Right/Hint/Value_Text").color = outOfDayChargeMaxTimes ? FREE_CHARGE_USED_COLOR : FREE_CHARGE_UNUSED_COLOR;
        bottomInfoObj.GetComponent<Text>("Right/Hint/Value_Text").text = (dayChargeMaxTimes - dayAlreadyChargeTimes) + "/" + dayChargeMaxTimes;
        // The total quartz for the whole batch, summed over each step's own price.
        bottomInfoObj.GetComponent<Text>("Right/CostQuartz/Text").text = GetMultipleChargeQuartzCost().ToString();
        bottomInfoObj.GetComponent<Text>("Right/Charge_Btn/Text").text = outOfDayChargeMaxTimes ? Localization.GetString("015000001") : string.Format(CHARGE_STRING, chargeMultipleTimes);
        // The batch cost is hidden once today's count reaches or passes the maximum.
        bottomInfoObj.transform.Find("Right/CostQuartz").gameObject.SetActive(!(dayAlreadyChargeTimes >= dayChargeMaxTimes));
        // Must run after SetBuyGoldRelatedVarible, because it reads freeChargeUsed.
        CheckChargeOneBtn();
    }
    
    //檢查充值一次按鈕，為免費的與要付費的顯示不同狀態
    private void CheckChargeOneBtn()
    {
        // While the free purchase is unused, the label moves up and shrinks, the button takes
        // another sprite and a larger size, and the GetGold line is shown.
        bottomInfoObj.transform.Find("Left/Charge_Btn/Text").localPosition = freeChargeUsed ? Vector3.zero : new Vector3(0, 30f, 0);
        bottomInfoObj.GetComponent<Text>("Left/Charge_Btn/Text").fontSize = freeChargeUsed ? 50 : 14;
        bottomInfoObj.GetComponent<Image>("Left/Charge_Btn/Image").sprite = freeChargeUsed ? SpriteManager.Instance.LoadSprite("common_button_yellow1") : SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_YELLOW_TYPE_ONE);
        bottomInfoObj.transform.Find("Left/Charge_Btn/Image").GetComponent<RectTransform>().sizeDelta = freeChargeUsed ? new Vector2(300, 100) : new Vector2(305, 138);
        bottomInfoObj.transform.Find("Left/Charge_Btn/GetGold").gameObject.SetActive(!freeChargeUsed);
        // The amount shown comes from the "0" row of money_charge_data, while paid steps read rows
        // from "1" upward.
        bottomInfoObj.GetComponent<Text>("Left/Charge_Btn/GetGold/Text").text = GameAPI.Instance.GetMaster_Data_Seldom().money_charge_data.GetData("0").money.ToString();
    }

    //按下查看的按鈕所做的介面轉換
    private void OnClickFunction(GameObject go)
    {
        if (go == closeBtn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            PanelManager.Instance.ClosePopPanel(PopPanelType.BuyGold);
        }
        else if (go == chargeOneBtn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // When the free purchase is still unused, PlayerBuyGold(1) is sent at once with no
            // limit or quartz check.
            if (freeChargeUsed)
            {
                //已到達每日最大充值上限
                if (outOfDayChargeMaxTimes)
                {
                    //跳轉至VIP提示
                    UnityAction _closeAction = () =>
                    {
                        AudioManager.Instance.PlayEffect("sys_ui_clo");
                        PanelManager.Instance.ClosePopPanel(PopPanelType.BuyGold);
                    };
                    PanelManager.Instance.SetPopPanelInfo(PopPanelType.VIPTips, Localization.GetString("018000004"), _closeAction);
                    PanelManager.Instance.ShowPopPanel(PopPanelType.VIPTips);
                }
                //完全根據成功與否關閉購買面板
                else
                {
                    if (playerQuartz >= chargeOneTimeCost)
                    {
                        PlayerBuyGold(1);
                    }
                    else
                    {
                        // When quartz is short, a GotoBuyQuartz message is shown instead of
                        // sending a request.
                        PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), CONST.GO_TO_BUY_QUARTZ_HINT, MessageType.GotoBuyQuartz);
                    }
                }
            }
            else
            {
                PlayerBuyGold(1);
            }
            
        }
        else if (go == chargeMultipleBtn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            //已到達每日最大充值上限
            if (outOfDayChargeMaxTimes)
            {
                //跳轉至VIP提示
                UnityAction _closeAction = () =>
                {
                    AudioManager.Instance.PlayEffect("sys_ui_clo");
                    PanelManager.Instance.ClosePopPanel(PopPanelType.BuyGold);
                };
                PanelManager.Instance.SetPopPanelInfo(PopPanelType.VIPTips, Localization.GetString("018000004"), _closeAction);
                PanelManager.Instance.ShowPopPanel(PopPanelType.VIPTips);
            }
            //完全根據成功與否關閉購買面板
            else
            {
                // The check uses the summed batch price from GetMultipleChargeQuartzCost, not the
                // single price times the count.
                if (playerQuartz >= GetMultipleChargeQuartzCost())
                {
                    PlayerBuyGold(chargeMultipleTimes);
                }
                else
                {
                    PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), CONST.GO_TO_BUY_QUARTZ_HINT, MessageType.GotoBuyQuartz);
                }
            }
        }
    }
    //依選取充值額度，判定結果來關閉充值面板
    public void PlayerBuyGold(int buyCount)
    {
        GameAPI.Instance.Player_Buy_Gold(buyCount, (isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
            {
                // After success, player and quartz data are requested again before the obtain
                // popup appears and the panel closes.
                GameManager.Instance.Player_Me();
                GameManager.Instance.Player_Query_Quartz();
                // The amount shown is the cost field of the buy-gold response, passed as a
                // Currency item with id "1".
                var itemInfo = new CLASS.ItemInfo[] { new CLASS.ItemInfo("1", ItemOneSlotType.Currency, GameAPI.Instance.GetPlayer_Buy_Gold().buy_gold.cost) };
                GameManager.Instance.ShowCommonObtain(itemInfo);
                PanelManager.Instance.ClosePopPanel(PopPanelType.BuyGold);
            }
        });
    }

    //取得多次購買水晶需要總量
    private int GetMultipleChargeQuartzCost()
    {
        int totalCost = 0;
        // Adds the price row for each step of the batch. With 3 already bought and a batch of 10,
        // rows "4" through "13" are summed. A batch of 0 skips the loop and returns 0.
        for (int i = dayAlreadyChargeTimes; i < dayAlreadyChargeTimes + chargeMultipleTimes; i++)
        {
            totalCost += GameAPI.Instance.GetMaster_Data_Seldom().money_charge_data.GetData((i + 1).ToString()).cost_dia;
        }
        return totalCost;
    }
}
