/*
 * A popup that trades quartz for a fixed 120 AP. Opening it through In first asks the server for
 * today's purchase count and VIP level. Only after a successful reply does it read the limit and
 * price from master data, fill the labels and show the panel. The charge button then does one of
 * three things: it sends the player to the VIP tips popup when today's limit is reached, warns
 * when quartz is short, or sends the purchase and closes the popup on success.
 */
using ElneRo;
using ENUM;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Popup_BuyAp : GamePanel
{
    public GameObject closeBtn;
    public GameObject mainInfoObj;
    public GameObject bottomInfoObj;
    public GameObject chargeBtn;
    public Text titleText;

    /// <summary>
    /// Used for the remaining-count hint once the daily limit is reached, with NORMAL_COLOR
    /// otherwise. Each channel is a 0 to 255 value divided down to Unity's 0 to 1 range.
    /// </summary>
    private readonly Color RUN_OUT_COLOR = new Color(215f / 255, 69f / 255, 42f / 255);
    private readonly Color NORMAL_COLOR = new Color(249f / 255, 234f / 255, 189f / 255);
    /// <summary>
    /// The AP granted per purchase. It is shown as it stands and is not read from master data.
    /// </summary>
    private const int AP_ADD_AMOUNT = 120;

    /// <summary>
    /// Read fresh on every access, so the affordability check at click time uses the current total
    /// rather than a value cached when the popup opened.
    /// </summary>
    private int playerQuartz { get { return DataManager.Instance.GetPlayerTotalQuartz(); } }    //玩家持有charge點數
    private int chargeCost;                                                                     //消耗石頭數
    private int dayAlreadyChargeTimes;                                                          //今日已充值次數
    private int dayChargeMaxTimes;                                                              //今日最大充值次數
    private int vipLv;                                                                          //vip等級

    /// <summary>
    /// Compares the two counts for equality. ResetUI and the charge button both branch on it.
    /// </summary>
    private bool outOfDayChargeMaxTimes { get { return dayAlreadyChargeTimes == dayChargeMaxTimes; } }

    private void Awake()
    {
        RegisterBtnEvent();
        SetUILocalizationLabel();
    }

    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("018000005");
        mainInfoObj.GetComponent<Text>("Exchange/Hint/Title_Text").text = Localization.GetString("018000006");
        mainInfoObj.GetComponent<Text>("Title_Text").text = Localization.GetString("018000009");
        bottomInfoObj.GetComponent<Text>("Charge_Btn/Text").text = Localization.GetString("016000007");
    }

    //註冊按鈕們的觸發事件
    private void RegisterBtnEvent()
    {
        // Both buttons share one handler, which tells them apart by comparing the clicked object.
        EventListener.Get(closeBtn).onClick = OnClickFunction;
        EventListener.Get(chargeBtn).onClick = OnClickFunction;
    }

    //每次開啟時都更新資料並取回上次結算結果
    public override void In()
    {
        // base.In runs only in the success branch, so the panel stays hidden if the query fails.
        // The fields are filled from the fresh query result before the panel appears.
        GameAPI.Instance.Player_Query_Buy_Ap((isSuccess, errorCode, userData) =>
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
        var player_Query_Buy_Ap = GameAPI.Instance.GetPlayer_Query_Buy_Ap();
        vipLv = player_Query_Buy_Ap.buy_ap_count.vip_level;
        dayAlreadyChargeTimes = player_Query_Buy_Ap.buy_ap_count.buy_ap_count;
        // The daily maximum comes from the vip_data row keyed by the VIP level as a string.
        dayChargeMaxTimes = GameAPI.Instance.GetMaster_Data_Seldom().vip_data.GetData(vipLv.ToString()).ap_buy_count;
        // Price of the next purchase, keyed by one past today's count. For example, after 2
        // purchases the "3" entry of energy_charge_data is used.
        chargeCost = GameAPI.Instance.GetMaster_Data_Seldom().energy_charge_data[(dayAlreadyChargeTimes + 1).ToString()];
    }

    private void ResetUI()
    {
        SetBuyGoldRelatedVarible();
        mainInfoObj.GetComponent<Text>("Exchange/Quartz/Text").text = chargeCost.ToString();
        mainInfoObj.GetComponent<Text>("Exchange/Ap/Text").text = AP_ADD_AMOUNT.ToString();
        mainInfoObj.GetComponent<Text>("Exchange/Hint/Title_Text").color = outOfDayChargeMaxTimes ? RUN_OUT_COLOR : NORMAL_COLOR;
        mainInfoObj.GetComponent<Text>("Exchange/Hint/Value_Text").color = outOfDayChargeMaxTimes ? RUN_OUT_COLOR : NORMAL_COLOR;
        // Shows the remaining count over the maximum. For example, a maximum of 5 with 2 used
        // gives "3/5".
        mainInfoObj.GetComponent<Text>("Exchange/Hint/Value_Text").text = (dayChargeMaxTimes - dayAlreadyChargeTimes) + "/" + dayChargeMaxTimes;
    }

    //按下查看的按鈕所做的介面轉換
    private void OnClickFunction(GameObject go)
    {
        if (go == closeBtn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            PanelManager.Instance.ClosePopPanel(PopPanelType.BuyAp);
        }
        else if (go == chargeBtn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            //已到達每日最大充值上限
            if (outOfDayChargeMaxTimes)
            {
                //跳轉至VIP提示
                UnityAction _closeAction = () =>
                {
                    AudioManager.Instance.PlayEffect("sys_ui_clo");
                    PanelManager.Instance.ClosePopPanel(PopPanelType.BuyAp);
                };
                PanelManager.Instance.SetPopPanelInfo(PopPanelType.VIPTips, Localization.GetString("018000005"), _closeAction);
                PanelManager.Instance.ShowPopPanel(PopPanelType.VIPTips);
            }
            //完全根據成功與否關閉購買面板
            else
            {
                // No request is sent without enough quartz, and a one-second toast is shown
                // instead.
                if (playerQuartz >= chargeCost)
                {
                    GameAPI.Instance.Player_Buy_Ap(((isSuccess, errorCode, userData) =>
                    {
                        if (isSuccess)
                        {
                            // The popup closes only on success; on failure it stays open as it
                            // was.
                            PanelManager.Instance.ClosePopPanel(PopPanelType.BuyAp);
                        }
                    }));
                }
                else
                {
                    PanelManager.Instance.ShowToastMessage(Localization.GetString("1007"), 1f);
                }
            }
        }
    }
}
