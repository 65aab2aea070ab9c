/*
 * Shows a popup where the player picks how many of one item to exchange for a currency, from 1 up
 * to the owned count, and then passes that choice to a confirmation popup. SetInfo takes the item
 * data, the owned count and the item id, sets the slider range and fills both item slots, then
 * calls UpdateExchangeCount. UpdateExchangeCount is the one place that clamps the count, enables
 * or blocks the step buttons, and highlights the min or max label. It also writes the count back
 * to the text, both slots and the slider. The slider and all four buttons go through
 * UpdateExchangeCount, so exchangeCount is the state they share.
 */
using UnityEngine;
using UnityEngine.UI;
using APIClass;
using ElneRo;
using ENUM;

public class Popup_UniversalExchange : GamePanel
{
    //UI
    #region UI
    public Text titleText; //標題
    public GameObject closeBtn; //關閉按鈕

    public GameObject forExchangeItemObj; //兌換品物件
    public Text forExchangeItemTitleText; //兌換品標題
    public GameObject getFragObj; //通用碎片物件
    public Text getFragTitleText; //通用碎片標題

    public GameObject minBtnObj; //最低按鈕物件
    public Text minText; //最低文字
    public GameObject decBtnObj; //減少按鈕物件
    public Text exchangeAmountTitleText; //兌換次數標題
    public Text exchangeAmountText; //兌換次數
    public GameObject addBtnObj; //增加按鈕物件
    public GameObject maxBtnObj; //最多按鈕物件
    public Text maxText; //最多文字
    public Slider exchangeSlider; //滾輪
    public GameObject exchangeBtnObj; //兌換按鈕物件
    #endregion
    //Private
    #region Private

    //主要需要兌換的道具物件
    private Master_Data_Daily.Item_Data itemDetailInfo;

    //兌換品Script
    private Item_OneSlot2 forExchangeItemObjItemOneSlotScript;
    //通用碎片Script
    private Item_OneSlot2 getFragObjItemOneSlotScript;

    //資料
    private int itemCount;
    /// <summary>
    /// The chosen exchange amount, kept between 1 and itemCount by UpdateExchangeCount. The add and
    /// decrease buttons step this field directly, before it is clamped.
    /// </summary>
    private int exchangeCount;
    /// <summary>
    /// Id of the item being exchanged. It fills the item slot and is passed on to the confirmation
    /// popup.
    /// </summary>
    private string itemId;

    #endregion

    //Function
    #region Function

    /// <summary>
    /// 初始化
    /// </summary>
    private void Awake()
    {
        SetUILocalizationLabel();
        RegisterBtnEvent();
        // FindObjScript must fill both slot fields before UpdateExchangeCount writes to them.
        FindObjScript();
    }

    /// <summary>
    /// 設定UI本地標籤
    /// </summary>
    private void SetUILocalizationLabel()
    {
        //Popup UI Localization
        titleText.text = Localization.GetString("001000012");

        //UniversalFragment UI Localization
        forExchangeItemTitleText.text = Localization.GetString("020000019");
        getFragTitleText.text = Localization.GetString("020000020");

        //ConsumeInfo UI Localization
        exchangeAmountTitleText.text = Localization.GetString("020000014");

        //NavigateInfo UI Localization
        minText.text = Localization.GetString("020000023");
        maxText.text = Localization.GetString("020000024");
    }

    /// <summary>
    /// 註冊物件Event
    /// </summary>
    private void RegisterBtnEvent()
    {
        //關閉
        EventListener.Get(closeBtn).onClick = OnClickFunction;
        //兌換
        EventListener.Get(exchangeBtnObj).onClick = OnClickFunction;

        //最低值
        EventListener.Get(minBtnObj).onClick = OnClickFunction;
        //最高值
        EventListener.Get(maxBtnObj).onClick = OnClickFunction;
        //減少
        EventListener.Get(decBtnObj).onClick = OnClickFunction;
        //增加
        EventListener.Get(addBtnObj).onClick = OnClickFunction;

        //改變位置
        exchangeSlider.onValueChanged.AddListener((a) =>
        {
            // UpdateExchangeCount writes exchangeSlider.value, which raises this event again only
            // when the value really changes. The second pass then sees an in-range count and
            // stops.
            ChangeScrollPos();
        });
    }

    /// <summary>
    /// 尋找物件的Script
    /// </summary>
    private void FindObjScript()
    {
        //兌換品物件
        forExchangeItemObjItemOneSlotScript = forExchangeItemObj.GetComponent<Item_OneSlot2>();
        //通用碎片
        getFragObjItemOneSlotScript = getFragObj.GetComponent<Item_OneSlot2>();
    }

    /// <summary>
    /// 初始化兌換次數
    /// </summary>
    private void Start()
    {
        exchangeCount = 1;
    }

    /// <summary>
    /// 改變位置
    /// </summary>
    public void ChangeScrollPos()
    {
        // The cast drops the fraction of the float slider value, so 3.7 becomes 3 before
        // UpdateExchangeCount clamps it.
        UpdateExchangeCount((int)exchangeSlider.value);
    }
    /// <summary>
    /// 啟用通用碎片兌換相關按鈕
    /// </summary>
    /// <param name="btn"></param>
    /// <param name="enable"></param>
    void EnableSellRelateBtn(GameObject btn, bool enable)
    {
        // Turning raycastTarget off on the Bg_Image child stops that image from taking UI pointer
        // hits. This blocks a step button while it stays visible.
        Utility.GetComponent<Image>(btn, "Bg_Image").raycastTarget = enable;
    }
    /// <summary>
    /// 設定狀態提示
    /// </summary>
    /// <param name="obj"></param>
    void EnableObjTextHint(GameObject obj)
    {
        // Any object other than maxBtnObj highlights the min label. The color is written only
        // while the label is white, so repeated calls leave an existing highlight alone.
        if (obj == maxBtnObj)
        {
            if (maxText.color == Color.white)
            {
                maxText.color = Utility.HexToColor("#8FFF72FF");
            }
        }
        else
        {
            if (minText.color == Color.white)
            {
                minText.color = Utility.HexToColor("#8FFF72FF");
            }
        }
    }
    /// <summary>
    /// 設定狀態提示
    /// </summary>
    /// <param name="obj"></param>
    void DisableObjTextHint(GameObject obj)
    {
        // Resets the max label to white, or the min label for any other object. A label that is
        // already white is not touched.
        if (obj == maxBtnObj)
        {
            if (maxText.color != Color.white)
            {
                maxText.color = Color.white;
            }
        }
        else
        {
            if (minText.color != Color.white)
            {
                minText.color = Color.white;
            }
        }
    }
    /// <summary>
    /// 更新兌換數量資料
    /// </summary>
    /// <param name="count"></param>
    void UpdateExchangeCount(int count)
    {
        // One owned item allows only one exchange. Both step buttons are blocked and both labels
        // highlighted, whatever count was asked for.
        if (itemCount == 1)
        {
            exchangeCount = 1;

            //設定按鈕
            //關閉減低按鈕
            EnableSellRelateBtn(decBtnObj, false);
            //關閉增加按鈕
            EnableSellRelateBtn(addBtnObj, false);

            //開啟提示
            EnableObjTextHint(maxBtnObj);
            //開啟提示
            EnableObjTextHint(minBtnObj);
        }
        else
        {
            // Clamps to the owned count. With itemCount 5, a request for 7 gives 5, blocks the add
            // button and highlights only the max label.
            if (count >= itemCount)
            {
                exchangeCount = itemCount;

                //設定按鈕
                //開啟減低按鈕
                EnableSellRelateBtn(decBtnObj, true);
                //關閉增加按鈕
                EnableSellRelateBtn(addBtnObj, false);

                //關閉提示
                DisableObjTextHint(minBtnObj);
                //開啟提示
                EnableObjTextHint(maxBtnObj);
            }
            else if (count <= 1)
            {
                // Counts of 1 or less become 1. With itemCount 5, a request for 0 gives 1, blocks
                // the decrease button and highlights only the min label.
                exchangeCount = 1;

                //設定按鈕
                //關閉減低按鈕
                EnableSellRelateBtn(decBtnObj, false);
                //開啟增加按鈕
                EnableSellRelateBtn(addBtnObj, true);

                //關閉提示
                DisableObjTextHint(maxBtnObj);
                //開啟提示
                EnableObjTextHint(minBtnObj);
            }
            else
            {
                // A count strictly inside the range, such as 3 of 5, is kept as it is. Both step
                // buttons stay usable and neither label is highlighted.
                exchangeCount = count;

                //設定按鈕
                //開啟減低按鈕
                EnableSellRelateBtn(decBtnObj, true);
                //開啟增加按鈕
                EnableSellRelateBtn(addBtnObj, true);

                //關閉提示
                DisableObjTextHint(maxBtnObj);
                //關閉提示
                DisableObjTextHint(minBtnObj);
            }
        }      
        
        //設定兌換次數文字
        exchangeAmountText.text = exchangeCount.ToString();
        //設定通用碎片獲得數量
        getFragObjItemOneSlotScript.UpdateCountText(exchangeCount * itemDetailInfo.sale_price, true);
        //設定兌換品剩餘數量
        forExchangeItemObjItemOneSlotScript.UpdateCountText(-exchangeCount, false, true);
        //設定滾輪頁面位置
        exchangeSlider.value = exchangeCount;
    }

    //向外部設定相關資料
    public override void SetInfo(params object[] _data)
    {
        //設定Detail物件
        itemDetailInfo = ((Master_Data_Daily.Item_Data)_data[0]);
        //設定物品關聯資料
        itemCount = (int)_data[1];
        // _data is read by position: the item data at 0, the owned count at 1 and the item id at
        // 2. A value of the wrong type at any position throws an InvalidCastException.
        itemId = (string)_data[2];
        //設定滾輪數值範圍
        exchangeSlider.minValue = 1;
        // Slider positions map one to one onto exchange counts, from 1 up to the owned count.
        exchangeSlider.maxValue = itemCount;

        //設定ItemInfo
        SetItemInfo();

        //初始化更新資料
        UpdateExchangeCount(1);
    }

    /// <summary>
    /// Fills the item slot with its owned count and the currency slot with id "1" and a count of 0.
    /// UpdateExchangeCount then calls UpdateCountText on both slots.
    /// </summary>
    void SetItemInfo()
    {
        //兌換品
        forExchangeItemObjItemOneSlotScript.SetInfo(itemId, itemCount, ItemOneSlotType.Item);
        //獲得的通用碎片
        getFragObjItemOneSlotScript.SetInfo("1", 0, ItemOneSlotType.Currency);
    }

    /// <summary>
    /// Button點擊事件
    /// </summary>
    /// <param name="go">點擊的物件</param>
    void OnClickFunction(GameObject go)
    {
        //如果點擊到關閉按鈕
        if (go == closeBtn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_bo");
            PanelManager.Instance.ClosePopPanel(PopPanelType.UniversalExchange);
        }
        //向下最低按鈕
        else if (go == minBtnObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");

            // The min button always asks for 1 and the max button for itemCount. The clamping in
            // UpdateExchangeCount still decides the final buttons and labels.
            UpdateExchangeCount(1);
        }
        //向上最高按鈕
        else if (go == maxBtnObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");

            UpdateExchangeCount(itemCount);
        }
        //減少兌換次數
        else if (go == decBtnObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");

            // The pre-decrement changes exchangeCount before the call, and UpdateExchangeCount
            // then clamps it. From 1, the request for 0 ends back at 1.
            UpdateExchangeCount(--exchangeCount);
        }
        //增加兌換次數
        else if (go == addBtnObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");

            // The pre-increment can pass itemCount plus 1, which is clamped back to itemCount.
            UpdateExchangeCount(++exchangeCount);
        }
        //確定兌換
        else if (go == exchangeBtnObj)
        {
            //按鈕播放音效
            AudioManager.Instance.PlayEffect("sys_ui_con02");

            //設定跳出值
            PanelManager.Instance.SetPopPanelInfo(PopPanelType.ExchangeConfirm, itemId, exchangeCount, "1", exchangeCount * itemDetailInfo.sale_price);
            // Nothing is exchanged here. The confirmation popup receives the item id, the count,
            // the currency id "1" and the total, for example 3 items at a sale_price of 20 giving
            // 60.
            PanelManager.Instance.ShowPopPanel(PopPanelType.ExchangeConfirm);
        }
    }

    #endregion
}
