/*
 * Drives a single UI slot that shows an item, currency, experience or AP entry with its icon,
 * frame, count text, name and an optional long-press detail popup. A caller configures it through
 * one of the SetInfo overloads, which all funnel into the full overload; that stores the fields,
 * looks up item master data for Item slots and calls RefreshUI. RefreshUI then runs a fixed chain
 * of setters that toggle child objects, load sprites and format text from the stored type, display
 * situation, count, cost and star. Update polls each frame for the long-press timer and for a
 * mouse press that closes the popup. Click and press events come from EventListenerScroll handlers
 * registered in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ElneRo;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.UI.Extensions;

public class Item_OneSlot2 : MonoBehaviour, IReset
{
    public Image frameImage;
    public RawImage itemRawImage;
    public Image currencyImage;
    public Image fragmentImage;
    public Image rarityImage;
    public Text countText;
    public Text expText;
    public Text nameText;

    public GameObject detailDescriptionObj;
    public GameObject BackgroundMaskObj;

    public GameObject starControl;
    public Text plusValue_Text;

    [HideInInspector]
    public APIClass.Master_Data_Daily.Item_Data itemData;
    [HideInInspector]
    public int count;

    private string id;
    private int cost;
    private int star;
    private ENUM.ItemOneSlotType itemOneSlotType;
    private ENUM.ItemDisplaySituation itemDisplaySituation;
    /// <summary>
    /// Invoked from OnClick only while the background mask is hidden, so a tap that dismisses the
    /// popup does not also fire the slot action.
    /// </summary>
    private UnityAction itemClickedAction;

    private const int COUNT_TEXT_FONT_SIZE_SMALL = 33;
    private const int COUNT_TEXT_FONT_SIZE_BIG = 40;

    private const float SHOW_ITEM_DETAIL_TIME = .5f;

    private Item_OneSlot2 newItemOneSlotScript;

    /// <summary>
    /// Wall-clock time of the last press-down; CheckLongPressShowItemDetail subtracts it from
    /// DateTime.Now to measure how long the press has lasted.
    /// </summary>
    private DateTime lastTimePressDown;

    private bool enableCheckLongPressShowItemDetail;
    private bool hideCountText;
    /// <summary>
    /// Set on press-down and cleared on release or once the popup has opened, so the detail opens
    /// at most once per press.
    /// </summary>
    private bool needCheck = false;

    /// <summary>
    /// Negated when passed to the asset loaders; UsePreload clears it and Reset sets it back to
    /// true.
    /// </summary>
    private bool forceloadAssetbundle = true;

    /// <summary>
    /// Read only in Awake, so clearing it through DisableSetAlphaInAwake matters only if that call
    /// happens before Awake runs, for example while the object is inactive.
    /// </summary>
    private bool setAlphaInAwake = true;

    /// <summary>
    /// Bottom gradient color of the count text per currency; a currency id with no entry here
    /// throws KeyNotFoundException in SetCountAndCostAndExpText.
    /// </summary>
    private Dictionary<ENUM.Currency, Color> currencyGradientColorMapDic = new Dictionary<ENUM.Currency, Color>()
    {
        { ENUM.Currency.gold            , new Color(1f, 1f, 0.36862746f)},
        { ENUM.Currency.quartz          , new Color(0.3764706f, 0.99215686f, 0.9843137f)},
        { ENUM.Currency.honor_gold      , new Color(1f, 0.78431374f, 0.30980393f)},
        { ENUM.Currency.honor_silver    , new Color(0.69411767f, 0.6627451f, 0.56078434f)},
        { ENUM.Currency.equip_frag_gold , new Color(0.17254902f, 0.6784314f, 0.9411765f)},
        { ENUM.Currency.guild_gold      , new Color(1f, 0.41568628f, 0.31764707f)},
        { ENUM.Currency.friend_point    , new Color(1f, 0.5019608f, 0.5764706f)},
        { ENUM.Currency.exp_point       , new Color(0.63529414f, 1f, 0.45882353f)},
    };

    /// <summary>
    /// Name color keyed by item quality; SetName indexes it directly, so itemData.quality must be
    /// one of the keys 1 to 7.
    /// </summary>
    private Dictionary<int, Color> itemNameQualityColorMapDic = new Dictionary<int, Color>()
    {
        { 1, Color.white },
        { 2, new Color(0.5686275f, 1f, 0.3647059f) },
        { 3, new Color(0.4f, 0.8784314f, 1f) },
        { 4, new Color(0.9607843f, 0.5568628f, 1f) },
        { 5, new Color(1f, 0.70980394f, 0.3647059f) },
        { 6, new Color(1f, 0.41568628f, 0.41568628f) },
        { 7, new Color(1f, 0.9098039f, 0.32941177f) },
    };

    private void Awake()
    {
        RegisterBtnsEvent();

        // Hides the raw icon until an asset-load callback in SetItemImageOrCurrencyRawImage sets
        // its alpha back to 1, so no stale or empty texture flashes while loading.
        if (setAlphaInAwake) Utility.SetAlpha(itemRawImage.transform, 0);
    }

    //註冊物件按下後的觸發事件
    private void RegisterBtnsEvent()
    {
        // Both the slot and its background mask route clicks to OnClick, but OnClick acts only
        // when the sender is the slot itself, so mask clicks are ignored there.
        EventListenerScroll.Get(gameObject).onClick = OnClick;
        EventListenerScroll.Get(BackgroundMaskObj).onClick = OnClick;

        EventListenerScroll.Get(gameObject).onPress = OnPress;
    }

    //長按detail
    private void Update()
    {
        CheckMouseClick();
        CheckLongPressShowItemDetail();
    }

    //偵聽滑鼠點擊
    private void CheckMouseClick()
    {
        // Any left-button press anywhere closes an open popup, because the mask's active state is
        // the only check and no hit test is made.
        if (Input.GetMouseButtonDown(0) && BackgroundMaskObj.activeSelf == true)
        {
            detailDescriptionObj.SetActive(false);
            BackgroundMaskObj.SetActive(false);
        }
    }

    #region 資訊初始化
    //物品
    public Item_OneSlot2 SetInfo(string _id, int _count, UnityAction _itemClickedAction = null)
    {
        // Plain item in the Use situation, which also shows the experience line from itemData.exp.
        return SetInfo(_id, _count, ENUM.ItemOneSlotType.Item, ENUM.ItemDisplaySituation.Use, 0, 0, _itemClickedAction);
    }
    //有花費資訊的物品
    public Item_OneSlot2 SetInfo(string _id, int _count, int _cost, UnityAction _itemClickedAction = null)
    {
        // Item shown as owned versus required, formatted as count/cost.
        return SetInfo(_id, _count, ENUM.ItemOneSlotType.Item, ENUM.ItemDisplaySituation.Cost, _cost, 0, _itemClickedAction);
    }
    //貨幣或經驗值或體力
    public Item_OneSlot2 SetInfo(string _id, ENUM.ItemOneSlotType _itemOneSlotType, int _count, int _cost, UnityAction _itemClickedAction = null)
    {
        return SetInfo(_id, _count, _itemOneSlotType, ENUM.ItemDisplaySituation.Cost, _cost, 0, _itemClickedAction);
    }
    //貨幣或經驗值或體力
    public Item_OneSlot2 SetInfo(string _id, int _count, ENUM.ItemOneSlotType _itemOneSlotType, UnityAction _itemClickedAction = null)
    {
        return SetInfo(_id, _count, _itemOneSlotType, ENUM.ItemDisplaySituation.Normal, 0, 0, _itemClickedAction);
    }
    //星星
    public Item_OneSlot2 SetInfo(string _id, int _count, int _star, ENUM.ItemOneSlotType _itemOneSlotType, UnityAction _itemClickedAction = null)
    {
        // Equip situation, in which a zero count leaves the count text blank and the star value
        // feeds the frame rarity and the star or plus display.
        return SetInfo(_id, _count, _itemOneSlotType, ENUM.ItemDisplaySituation.Equip, 0, _star, _itemClickedAction);
    }
    //物品/貨幣或經驗值
    public Item_OneSlot2 SetInfo(string _id, int _count, ENUM.ItemOneSlotType _itemOneSlotType, ENUM.ItemDisplaySituation _itemDisplaySituation, int _cost, int _star, UnityAction _itemClickedAction)
    {
        id = _id;
        count = _count;
        itemOneSlotType = _itemOneSlotType;
        itemDisplaySituation = _itemDisplaySituation;
        cost = _cost;
        star = _star;

        itemClickedAction = _itemClickedAction;//OneSlot按下去的回傳

        // Renaming the GameObject to the id lets a hierarchy lookup by name find this slot.
        gameObject.name = id;//遊戲中物件名稱改成該物品id

        //物品
        if (itemOneSlotType == ENUM.ItemOneSlotType.Item)
        {
            itemData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().item_data.GetData(id);
        }

        // Refreshes immediately, so each overload's return value is already fully drawn; the
        // fluent setters below can be chained after it.
        RefreshUI();
        return this;//回傳自己
    }
    #endregion

    public Item_OneSlot2 DisableSetAlphaInAwake()
    {
        setAlphaInAwake = false;
        return this;
    }

    public Item_OneSlot2 UsePreload()
    {
        // Makes the loaders receive true instead of false for their third argument on the next
        // RefreshUI; Reset restores the default.
        forceloadAssetbundle = false;
        return this;
    }

    //設定開啟能看到detail的控制
    public Item_OneSlot2 EnableLongPressShowItemDetail()
    {
        enableCheckLongPressShowItemDetail = true;
        return this;
    }

    public Item_OneSlot2 HideCountText()
    {
        hideCountText = true;
        // Hides the text right away; the stored flag also keeps it hidden on later refreshes,
        // because CheckObjOpenStatus ends by applying it.
        countText.gameObject.SetActive(!hideCountText);
        return this;
    }

    //刷新UI
    public void RefreshUI()
    {
        //刷新物件狀態
        CheckObjOpenStatus();
        //刷新物件位置
        CheckObjPosition();
        //刷新物件大小
        CheckObjSize();
        //設定物件圖像
        SetFrameImage();
        //設定物品的icon圖像
        SetItemImageOrCurrencyRawImage();
        //設定物品旁邊的數字資訊
        SetCountAndCostAndExpText();
        //設定按住之後所要呈現的數值
        SetDescriptionObj();

        // The order matters: CheckObjOpenStatus first sets every child's visibility, and the later
        // setters only fill content, except SetStar and SetDescriptionObj, which override some of
        // that visibility.
        SetFragmentImage();

        if (itemOneSlotType == ENUM.ItemOneSlotType.Item)
        {
            // The star or plus display is drawn only for items with a nonzero star or of type 6;
            // for others the objects stay hidden from CheckObjOpenStatus.
            if (star != 0 || itemData.type == 6)
            {
                SetStar();
            }
        }

        SetBackGroundMask();

        SetName();
    }

    private void SetName()
    {
        if (nameText == null) return;

        nameText.gameObject.SetActive(true);

        switch (itemOneSlotType)
        {
            case ENUM.ItemOneSlotType.Item:
                nameText.text = Localization.GetString(itemData.name);
                // For example quality 4 picks the fourth entry of itemNameQualityColorMapDic.
                nameText.color = itemNameQualityColorMapDic[itemData.quality];
                break;
            case ENUM.ItemOneSlotType.Currency:
                // The id string is parsed to the currency's integer value before the name lookup.
                nameText.text = MonoBehaviourSingleton<DataManager>.Instance.GetCurrencyName(Utility.LoadInt(id));
                nameText.color = Color.white;
                break;
            case ENUM.ItemOneSlotType.Exp:
                nameText.text = Localization.GetString("016000087");
                nameText.color = Color.white;
                break;
            case ENUM.ItemOneSlotType.Ap:
                nameText.text = Localization.GetString("016000088");
                nameText.color = Color.white;
                break;
        }

    }

    private void SetBackGroundMask()
    {
        // Moves the mask to the world origin and, when the parent is scaled down, scales the mask
        // up by the inverse. For example, a parent scale of 0.5 gives a mask scale of 2, so the
        // mask keeps its unscaled size; parent scales of 1 or more leave the mask scale untouched.
        BackgroundMaskObj.transform.position = Vector3.zero;
        if (BackgroundMaskObj.transform.parent.localScale.x < 1f)
        {
            float scale = 1 / BackgroundMaskObj.transform.parent.localScale.x;
            BackgroundMaskObj.transform.localScale = new Vector3(scale, scale, 1);
        }
    }

    /// <summary>
    /// Writes the color to the Text and to whichever of the two gradient components is attached, so
    /// a gradient, if enabled, overrides the flat color.
    /// </summary>
    private void SetCountText(Color topColor, Color bottomColor, object text)
    {
        countText.color = topColor;

        if (countText.GetComponent<UnityEngine.UI.Extensions.Gradient>() != null)
        {
            countText.GetComponent<UnityEngine.UI.Extensions.Gradient>().vertex1 = topColor;
            countText.GetComponent<UnityEngine.UI.Extensions.Gradient>().vertex2 = bottomColor;
        }

        if (countText.GetComponent<TextGradient>() != null)
        {
            countText.GetComponent<TextGradient>().topColor = topColor;
            countText.GetComponent<TextGradient>().bottomColor = bottomColor;
        }

        countText.text = Utility.LoadString(text);
    }

    //設定text物件上的數值
    public void SetCountAndCostAndExpText()
    {
        // Rich-text tags are used in the Cost and Use situations, where different parts of the
        // same string need different colors.
        string format_overflow = "<color=#FF3000FF>";
        string format_default = "<color=white>";
        string format_end = "</color>";

        Color itemCountColor_overflow = Utility.HexToColor("FF3000FF");

        Color itemCountColor_equipping = Utility.HexToColor("FFED73FF");

        switch (itemDisplaySituation)
        {
            case ENUM.ItemDisplaySituation.Normal:
                switch (itemOneSlotType)
                {
                    case ENUM.ItemOneSlotType.Item:
                        //碎片
                        if (itemData.type == 3)
                        {
                            // Type 3 items always use the equipping color, even at zero count.
                            Color color = itemCountColor_equipping;
                            SetCountText(color, color, count);
                        }
                        else if (count == 0)
                        {
                            SetCountText(itemCountColor_overflow, itemCountColor_overflow, count);
                        }
                        else
                        {
                            SetCountText(Color.white, Color.white, count);
                        }
                        break;
                    case ENUM.ItemOneSlotType.Currency:
                        ENUM.Currency currencyType = (ENUM.Currency)Utility.LoadInt(id);
                        // Currency text runs from white at the top to the currency's mapped color
                        // at the bottom.
                        SetCountText(Color.white, currencyGradientColorMapDic[currencyType], count);
                        break;
                    case ENUM.ItemOneSlotType.Exp:
                        SetCountText(Color.white, currencyGradientColorMapDic[ENUM.Currency.exp_point], count);
                        break;
                    case ENUM.ItemOneSlotType.Ap:
                        SetCountText(Color.white, Color.white, count);
                        break;
                    default:
                        break;
                }
                break;
            case ENUM.ItemDisplaySituation.Cost:
                string formatC;
                string format2;
                string format3;
                //足夠的資訊顯示方式
                if (count >= cost)
                {
                    string format1 = "<color=#3FFF87FF>";
                    format2 = format1;
                    format3 = format1;
                    formatC = format1;
                }
                //不足夠的資訊顯示方式
                else
                {
                    formatC = format_overflow;
                    format2 = format_default;
                    format3 = format_default;
                }
                countText.text = formatC + count + format_end + format2 + "/" + format_end + format3 + cost + format_end;
                break;
            case ENUM.ItemDisplaySituation.Use:
                string format;
                // Zero or negative counts are drawn in the overflow color.
                if (count <= 0)
                {
                    format = format_overflow;
                }
                else
                {
                    format = format_default;
                }
                countText.text = format + count + format_end;
                // Reads itemData, so this situation needs an Item slot.
                expText.text = "Exp+" + itemData.exp;
                break;
            case ENUM.ItemDisplaySituation.Equip:
                if (count == 0)
                {
                    countText.text = string.Empty;
                }
                else
                {
                    countText.text = count.ToString();
                }
                break;
            // Equipping leaves the count text exactly as it was.
            case ENUM.ItemDisplaySituation.Equipping:
                break;
            default:
                break;
        }
    }

    //設計圖片相關-icon和裝備色階圖片
    private void SetItemImageOrCurrencyRawImage()
    {
        switch (itemOneSlotType)
        {
            case ENUM.ItemOneSlotType.Currency:
                ENUM.Currency currencyType = (ENUM.Currency)Utility.LoadInt(id);
                currencyImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.currencySpriteMapDic[currencyType]);
                break;
            case ENUM.ItemOneSlotType.Item:
                if (itemData.type == 3 || itemData.type == 4)
                {
                    // For types 3 and 4 the icon name without the "icon_frag_" prefix selects both
                    // the rarity sprite and the character head texture; for example "icon_frag_X"
                    // becomes "X".
                    string resource = itemData.icon_resource.Replace("icon_frag_", string.Empty);
                    rarityImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.GetRarityImage(resource);
                    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterHead(resource, itemRawImage, !forceloadAssetbundle,
                        () =>
                        {
                            // The load can finish after this slot is destroyed; Unity's overloaded
                            // null check on this and gameObject skips the alpha change in that
                            // case.
                            if (this != null && gameObject != null)
                            {
                                Utility.SetAlpha(itemRawImage.transform, 1);
                            }
                        });
                }
                else
                {
                    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(itemData.icon_resource, itemRawImage, !forceloadAssetbundle,
                        () =>
                        {
                            if (this != null && gameObject != null)
                            {
                                Utility.SetAlpha(itemRawImage.transform, 1);
                            }
                        });
                }
                break;
            case ENUM.ItemOneSlotType.Exp:
                currencyImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.currencySpriteMapDic[ENUM.Currency.exp_point]);
                break;
            case ENUM.ItemOneSlotType.Ap:
                // AP always uses this fixed sprite name, with no per-id lookup.
                currencyImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("common_icon_sushi");
                break;
            default:
                break;
        }
    }

    //設定物件色階相關-顏色或按鈕底圖下的光圈
    private void SetFrameImage()
    {
        // Non-item slots keep rarity 1, and type 3 items also force it to 1.
        int rarity = 1;
        if (itemOneSlotType == ENUM.ItemOneSlotType.Item)
        {
            if (itemData.type == 3)
            {
                rarity = 1;
            }

            else if (itemData.type == 6)
            {
                // For example, star 5 gives rarity 3 through GetchangeRarity.
                rarity = GetchangeRarity(star);
            }
            else
            {
                rarity = itemData.quality;
            }
        }
        // The frame sprite name is the base name with the rarity number appended, e.g. base name
        // plus "4" for quality 4.
        frameImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.ITEM_FRAME_BASE_SPRITE_NAME + rarity);
    }

    /// <summary>
    /// Maps a star level to a rarity of 1 for level 0 and otherwise ceil(lv / 3) + 1, using float
    /// division. Levels 1 to 3 give 2, 4 to 6 give 3, and 7 gives 4.
    /// </summary>
    private int GetchangeRarity(int lv)
    {
        if (lv == 0)
        {
            return 1;
        }
        return (int)(Math.Ceiling(lv / 3f) + 1);
    }


    //偵聽物件要開啟或關閉
    private void CheckObjOpenStatus()
    {
        if (plusValue_Text != null)
        {
            plusValue_Text.gameObject.SetActive(false);
        }
        if (starControl != null)
        {
            starControl.gameObject.SetActive(false);
        }
        // Enabled here and then overwritten by the last line of the method, so only hideCountText
        // decides the final state.
        countText.gameObject.SetActive(true);
        frameImage.gameObject.SetActive(true);
        if (countText.GetComponent<UnityEngine.UI.Extensions.Gradient>() != null)
        {
            // The gradients are active only for currencies; other types show the flat color that
            // SetCountText writes.
            countText.GetComponent<UnityEngine.UI.Extensions.Gradient>().enabled = itemOneSlotType == ENUM.ItemOneSlotType.Currency;
        }
        if (countText.GetComponent<TextGradient>() != null)
        {
            countText.GetComponent<TextGradient>().enabled = itemOneSlotType == ENUM.ItemOneSlotType.Currency;
        }
        itemRawImage.gameObject.SetActive(itemOneSlotType == ENUM.ItemOneSlotType.Item);
        currencyImage.gameObject.SetActive(!(itemOneSlotType == ENUM.ItemOneSlotType.Item));
        // The && short-circuits, so itemData is read only for Item slots.
        fragmentImage.gameObject.SetActive(itemOneSlotType == ENUM.ItemOneSlotType.Item && (itemData.type == 3 || itemData.type == 4 || itemData.type == 6));
        rarityImage.gameObject.SetActive(itemOneSlotType == ENUM.ItemOneSlotType.Item && (itemData.type == 3 || itemData.type == 4));
        expText.gameObject.SetActive(itemDisplaySituation == ENUM.ItemDisplaySituation.Use);
        countText.gameObject.SetActive(!hideCountText);
    }

    private void SetFragmentImage()
    {
        if (itemOneSlotType != ENUM.ItemOneSlotType.Item)
        {
            return;
        }

        switch (itemData.type)
        {
            case 3:
                fragmentImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.FRAGMENT);
                break;
            case 4:
                fragmentImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.SOULFRAGMENT);
                break;
            case 6:
                fragmentImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.SOULWEAPON);
                break;
            default:
                break;
        }
    }

    private void SetStar()
    {
        if (starControl != null)
        {
            // The star row is shown only for type 4 and the plus text only for type 6; the switch
            // below fills whichever one is visible.
            starControl.SetActive(itemData.type == 4);
        }
        if (plusValue_Text != null)
        {
            plusValue_Text.gameObject.SetActive(itemData.type == 6);
        }
        switch (itemData.type)
        {
            case 4:
                if (starControl != null)
                {
                    starControl.GetComponent<StarControl>().SetAmount(star);
                }
                break;
            case 6:
                // Overrides the line above, so a type 6 item with star 0 shows no plus text.
                plusValue_Text.gameObject.SetActive(star == 0 ? false : true);
                // Gradient colors come from the quality color table indexed by the same rarity the
                // frame uses; element 0 is the top color and element 1 the bottom.
                plusValue_Text.gameObject.GetComponent<TextGradient>().topColor = CONST.equipQualityColor[(ENUM.CharacterQuality)GetchangeRarity(star)][0];
                plusValue_Text.gameObject.GetComponent<TextGradient>().bottomColor = CONST.equipQualityColor[(ENUM.CharacterQuality)GetchangeRarity(star)][1];
                plusValue_Text.text = "+" + star;
                break;
        }
    }

    //設定物件置於下方物件中的位置
    private void CheckObjPosition()
    {
        // Cost text is centered so the count/cost pair sits in the middle; every other situation
        // right-aligns.
        countText.GetComponent<Text>().alignment = itemDisplaySituation == ENUM.ItemDisplaySituation.Cost ? TextAnchor.MiddleCenter : TextAnchor.MiddleRight;
    }

    //設定物件大小
    private void CheckObjSize()
    {
        // Use gets the smaller font, which leaves room for the experience line shown alongside it.
        countText.fontSize = itemDisplaySituation == ENUM.ItemDisplaySituation.Use ? COUNT_TEXT_FONT_SIZE_SMALL : COUNT_TEXT_FONT_SIZE_BIG;
        // Non-item icons are shrunk to 0.8 scale; the item raw image is not touched here.
        currencyImage.transform.localScale = itemOneSlotType != ENUM.ItemOneSlotType.Item ? new Vector3(.8f, .8f, 1) : Vector3.one;
    }

    //------------------------------------------------------------------------------------------
    #region 點擊事件
    //偵聽物件被點
    private void OnClick(GameObject go)
    {
        if (go == gameObject)
        {
            // Suppressing the callback while the mask is active keeps popup interaction from
            // triggering the slot action.
            if (itemClickedAction != null && BackgroundMaskObj.activeSelf == false)
            {
                itemClickedAction();
            }
        }
    }

    private void OnPress(GameObject go, bool state)
    {
        if (!enableCheckLongPressShowItemDetail)
        {
            return;
        }
        if (state)
        {
            // Press and release only start and stop the timer; the popup itself is opened from
            // Update.
            lastTimePressDown = System.DateTime.Now;
            needCheck = true;
        }
        else
        {
            needCheck = false;
        }
    }
    #endregion


    private void CheckLongPressShowItemDetail()
    {
        if (!enableCheckLongPressShowItemDetail)
        {
            return;
        }

        if (!needCheck)
        {
            return;
        }
        // Fires on the first frame at least 0.5 seconds after press-down while the press is still
        // held.
        if (DateTime.Now.Subtract(lastTimePressDown).TotalSeconds >= SHOW_ITEM_DETAIL_TIME)
        {
            detailDescriptionObj.SetActive(true);
            BackgroundMaskObj.SetActive(true);
            // The mask is first placed at the world origin; then its local z is zeroed so it stays
            // on the canvas plane.
            BackgroundMaskObj.transform.position = new Vector2(0, 0);
            BackgroundMaskObj.transform.localPosition = new Vector3(
            BackgroundMaskObj.transform.localPosition.x,
            BackgroundMaskObj.transform.localPosition.y,
            0);

            // Clearing the flag prevents the popup from being reactivated every frame while the
            // press is still held.
            needCheck = false;
        }
    }

    //設定長安射開後的外匡呈現內容
    private void SetDescriptionObj()
    {
        // Every refresh closes any open popup, so reconfiguring a slot never leaves a stale detail
        // showing.
        detailDescriptionObj.SetActive(false);
        BackgroundMaskObj.SetActive(false);

        //只有當物件型態是物品時才用得到
        if (itemOneSlotType != ENUM.ItemOneSlotType.Item)
        {
            return;
        }

        SetDescriptionObjItemTypeText();

        //實行這個遊戲內呈現的數值
        detailDescriptionObj.GetComponent<Text>("Count_Text").text = string.Format(Localization.GetString("016000017"), MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(id));
        detailDescriptionObj.GetComponent<Text>("Name_Text").text = Localization.GetString(itemData.name.ToString());

        // The two descriptions are joined with a blank line, description_2 first.
        detailDescriptionObj.GetComponent<Text>("ContentTextScrollView/Text").text = Localization.GetString(itemData.description_2) + "\n\n" + Localization.GetString(itemData.description_1);
    }

    private void SetDescriptionObjItemTypeText()
    {
        switch (itemOneSlotType)
        {
            case ENUM.ItemOneSlotType.Item:
                // Only item types 1, 2 and 3 get a type label; other types leave Type_Text with
                // its previous content.
                switch (itemData.type)
                {
                    case 1:
                        detailDescriptionObj.GetComponent<Text>("Type_Text").text = Localization.GetString("020000002");
                        break;
                    case 3:
                        detailDescriptionObj.GetComponent<Text>("Type_Text").text = Localization.GetString("020000004");
                        break;
                    case 2:
                        detailDescriptionObj.GetComponent<Text>("Type_Text").text = Localization.GetString("020000003");
                        break;
                    default:
                        break;
                }
                break;
            case ENUM.ItemOneSlotType.Currency:
                detailDescriptionObj.GetComponent<Text>("Type_Text").text = Localization.GetString("016000018");
                break;
            case ENUM.ItemOneSlotType.Exp:
                detailDescriptionObj.GetComponent<Text>("Type_Text").text = Localization.GetString("016000018");
                break;
            case ENUM.ItemOneSlotType.Ap:
                detailDescriptionObj.GetComponent<Text>("Type_Text").text = Localization.GetString("016000088");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 更新物件上的數值-貨幣
    /// </summary>
    /// <param name="_count">物件上顯示的內容</param>
    /// <param name="forceOverrideCount">啟動則_count原數值蓋掉</param>
    /// <param name="keepCount">啟動則更新後原數值保留</param>
    public void UpdateCountText(int _count, bool forceOverrideCount = false, bool keepCount = false)
    {
        // For example, with count 5 and _count 3 the text shows 8; with forceOverrideCount it
        // shows 3; with keepCount, count returns to 5 after drawing, so the change is only visual.
        int lastCount = count;
        count = forceOverrideCount ? _count : count + _count;
        SetCountAndCostAndExpText();
        if (keepCount)
        {
            count = lastCount;
        }
    }

    public void Reset()
    {
        // Clears what the asset and sprite loads filled and hides the raw image again, so the next
        // SetInfo starts from the same state a fresh instance has after Awake.
        Utility.SetAlpha(itemRawImage.transform, 0);
        itemRawImage.texture = null;

        frameImage.sprite = null;
        currencyImage.sprite = null;
        rarityImage.sprite = null;

        // Restores the loader flag, so a UsePreload setting does not carry over to the next use of
        // this slot.
        forceloadAssetbundle = true;
    }

    public void SetBlackMaskAlpha(float alpha)
    {
        // Changes only the mask's alpha; whether the mask is shown is still decided by the
        // long-press logic and by CheckMouseClick.
        Utility.SetAlpha(BackgroundMaskObj.transform, alpha);
    }
}
