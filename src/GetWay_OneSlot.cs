/*
 * A pooled row in the item-source popup that shows one way to obtain an item and sends the player
 * there. SetGetWayInfo stores an id string, a source category and an integer key, then
 * RefreshOneSlotUI picks the icon, heading, name and title colour for that category and decides
 * whether the row is locked; SetUI applies those visuals. Stage rows lock on stage progress, shop
 * and challenge rows on the player's level against an unlock level, and gacha rows when the id
 * matches no loaded series. A tap on the go button is ignored while locked; otherwise it plays a
 * sound, opens the matching panel and closes the ItemGetWay pop panel.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

using CodeStage.AntiCheat.ObscuredTypes;
using ENUM;

public class GetWay_OneSlot : MonoBehaviour,IReset
{
    public GameObject title_obj;
    public GameObject go_btn;
    public Image icon_image;
    public Image background_image;
    public Text lockTip_text;

    /// <summary>
    /// Written by RefreshOneSlotUI and SetUI; OnClickFunction reads it to ignore taps on locked
    /// rows.
    /// </summary>
    private bool isLock = false;
    private GetWayType getWayType;
    /// <summary>
    /// For stage rows this is the area key used to look up stage progress and pick the heading;
    /// Popup_ItemGetWayList passes the GetWayType value for other rows.
    /// </summary>
    private int getWayKey;
    /// <summary>
    /// Holds a stage id, a gacha series id, or a numeric string that the name and unlock helpers
    /// parse into a shop, challenge or event value.
    /// </summary>
    private string getWayId;

    private void Start()
    {
        // Only the go button is registered, but OnClickFunction still checks the sender against
        // it.
        EventListener.Get(go_btn).onClick = OnClickFunction;
    }

    /// <summary>
    /// Popup_ItemGetWayList calls this before despawning, so a reused row does not keep the old
    /// sprite, lock state or visible lock tip; the texts are left and are rewritten by the next
    /// SetGetWayInfo.
    /// </summary>
    public void Reset()
    {
        icon_image.sprite = null;
        isLock = false;
        lockTip_text.gameObject.SetActive(isLock);
    }

    /// <summary>
    /// The UI is rebuilt at once from these three values, so any later change needs another call.
    /// </summary>
    public void SetGetWayInfo(string id,GetWayType _type,int key)
    {
        getWayId = id;
        getWayType = _type;
        getWayKey = key;
        RefreshOneSlotUI();
    }

    #region private method

    private string GetShopName()
    {
        // int.Parse throws on a non-numeric id, so shop rows need an integer string; values
        // outside the listed cases give an empty name.
        switch ((SHOP_STORE_TYPE)int.Parse(getWayId))
        {
            case SHOP_STORE_TYPE.Normal:
                return Localization.GetString("016000078");
            case SHOP_STORE_TYPE.HonorGold:
                return Localization.GetString("016000079");
            case SHOP_STORE_TYPE.HonorSilver:
                return Localization.GetString("016000080");
            case SHOP_STORE_TYPE.Guild:
                return Localization.GetString("001000041");
            case SHOP_STORE_TYPE.Equip:
                return Localization.GetString("016000081");
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// RefreshOneSlotUI locks the row when the player's level is below this value, so returning
    /// level plus one locks Guild, Travel and unlisted ids, e.g. level 20 against 21.
    /// </summary>
    private int GetShopUnLockLv()
    {
        switch ((SHOP_STORE_TYPE)int.Parse(getWayId))
        {
            case SHOP_STORE_TYPE.Normal:
                return GameAPI.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("30").act_lv;
            case SHOP_STORE_TYPE.HonorGold:
                return GameAPI.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("31").act_lv;
            case SHOP_STORE_TYPE.HonorSilver:
                return GameAPI.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("32").act_lv;
            case SHOP_STORE_TYPE.Guild:
                return (GameAPI.Instance.GetPlayer_Me().user_data.level + 1);
            case SHOP_STORE_TYPE.Equip:
                return GameAPI.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("31").act_lv;
            case SHOP_STORE_TYPE.Travel:
                return (GameAPI.Instance.GetPlayer_Me().user_data.level + 1);
            default:
                return (GameAPI.Instance.GetPlayer_Me().user_data.level + 1);
        }
    }

    private string GetGachaName()
    {
        // Linear search of the loaded gacha list; the first entry whose series id equals getWayId
        // supplies the localized title. Popup_ItemGetWayList.In fetches this list before any rows
        // are built when it is missing.
        for(int i = 0; i < GameAPI.Instance.GetGacha_List().gacha_list.Length; i++)
        {
            if (getWayId == GameAPI.Instance.GetGacha_List().gacha_list[i].gacha_series_id)
            {
                return Localization.GetString(GameAPI.Instance.GetGacha_List().gacha_list[i].title);
            }
            
        }
        // The empty result also serves as the lock signal in RefreshOneSlotUI, so a series missing
        // from the current list locks the row.
        return string.Empty;
    }

    private string GetChallengeName()
    {
        // Same parsing rule as the shop helpers: a non-numeric id throws, and an unlisted value
        // gives an empty name.
        switch ((GetWayChallengeType)int.Parse(getWayId))
        {
            case GetWayChallengeType.Arena:
                return Localization.GetString("025000001");
            case GetWayChallengeType.Tower:
                return "天重塔";
            case GetWayChallengeType.Explore:
                return Localization.GetString("034000011");
            case GetWayChallengeType.Cave:
                return Localization.GetString("031000027");
            default:
                return string.Empty;
        }
    }

    private int GetChallengeUnLockLv()
    {
        switch ((GetWayChallengeType)int.Parse(getWayId))
        {
            case GetWayChallengeType.Arena:
                return GameAPI.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("29").act_lv;
            case GetWayChallengeType.Tower:
                return (GameAPI.Instance.GetPlayer_Me().user_data.level + 1);
            case GetWayChallengeType.Explore:
                return GameAPI.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("24").act_lv;
            case GetWayChallengeType.Cave:
                return GameAPI.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("25").act_lv;
            default:
                return (GameAPI.Instance.GetPlayer_Me().user_data.level + 1);
        }
    }

    private string GetStageName()
    {
        // The stage is looked up twice by getWayId, and the localized name and subtitle are joined
        // with no separator.
        string data = GameAPI.Instance.GetMaster_Data_Daily().stage_data.GetData(getWayId).name;
        string child = GameAPI.Instance.GetMaster_Data_Daily().stage_data.GetData(getWayId).sub_title;

        return Localization.GetString(data) +Localization.GetString(child);
    }

    private string GetEventName()
    {
        // Unlisted values fall through to the empty string after the switch.
        switch ((GetWayEventType)int.Parse(getWayId))
        {
            case GetWayEventType.Vip:
                return Localization.GetString("016000083");
            case GetWayEventType.FirstPurchase:
                return Localization.GetString("016000084");
            case GetWayEventType.Event:
                return Localization.GetString("016000085");
            default:
                break;
        }

        return string.Empty;
    }

    /// <summary>
    /// Each branch passes its data through PanelManager before showing the panel. Challenge and
    /// Event compare getWayId as exact strings, so any other id only reaches the close at the end.
    /// </summary>
    private void GotoOtherPage()
    {
        if(getWayType == GetWayType.Stage)
        {
            PanelManager.Instance.SetPopPanelInfo(PopPanelType.EnterStageConfirm, getWayId);
            PanelManager.Instance.ShowPopPanel(PopPanelType.EnterStageConfirm);
        }
        else if(getWayType == GetWayType.Shop)
        {
            PanelManager.Instance.SetPanelInfo(GamePanelType.Shop, PanelType.Main, (SHOP_STORE_TYPE)Utility.LoadInt(getWayId));
            PanelManager.Instance.ShowPanel(GamePanelType.Shop);
        }
        else if(getWayType == GetWayType.Gacha)
        {
            PanelManager.Instance.SetPanelInfo(GamePanelType.GachaInfo, PanelType.Main, getWayId);
            PanelManager.Instance.ShowPanel(GamePanelType.GachaInfo);
        }
        else if(getWayType == GetWayType.Challenge)
        {
            if(getWayId == "1")
            {
                PanelManager.Instance.ShowPanel(GamePanelType.Arena);
            }
            else if(getWayId == "3")
            {
                PanelManager.Instance.SetPanelInfo(GamePanelType.SPStage, PanelType.Bottom, SelectType.Explore);
                PanelManager.Instance.ShowPanel(GamePanelType.FieldExploration);
            }
            else if(getWayId == "4")
            {
                PanelManager.Instance.ShowPanel(GamePanelType.Cave);
            }
        }
        else if(getWayType == GetWayType.Event)
        {
            if(getWayId == "1") // vip
            {
                PanelManager.Instance.SetPanelInfo(GamePanelType.IAP, PanelType.Main, IAP_Main.Type.Vip);
                PanelManager.Instance.ShowPanel(GamePanelType.IAP);
            }
            else if(getWayId == "2") // 首购礼包
            {
                PanelManager.Instance.ShowPanel(GamePanelType.FirstPurchase);
            }
            else if(getWayId == "3") // 活动
            {
                PanelManager.Instance.ShowPanel(GamePanelType.Event);
            }
        }

        // Runs for every category, so the item-source popup closes whenever a row is followed.
        PanelManager.Instance.ClosePopPanel(PopPanelType.ItemGetWay);
    }


    /// <summary>
    /// A locked row greys the icon, background and title and shows the lock tip; otherwise the
    /// title takes the hex colour passed in, e.g. "99e05e" for stages. value fills the second text
    /// of title_obj.
    /// </summary>
    private void SetUI(string icon,string title,string value,string color,bool _isLock)
    {
        isLock = _isLock;
        lockTip_text.gameObject.SetActive(isLock);

        icon_image.sprite = SpriteManager.Instance.LoadSprite(icon);
        icon_image.color = isLock ? Color.gray : Color.white;
        background_image.color = isLock ? Color.gray : Color.white;
       
        ObjValueManager.Instance.SetText(title_obj, title, value);
        Utility.GetComponent<Text>(title_obj, "Title_Text").color = isLock ? Color.gray : Utility.HexToColor(color);
    }

    /// <summary>
    /// isLock is not cleared here, so stage rows can only set it to true and depend on Reset having
    /// set it false; the other categories overwrite it through SetUI.
    /// </summary>
    private void RefreshOneSlotUI()
    {
        int _level = GameAPI.Instance.GetPlayer_Me().user_data.level;

        if (getWayType == GetWayType.Stage)
        {
            // A stage row is unlocked only when the player's stage data has the area keyed by
            // getWayKey and that area's stage map contains getWayId; a missing area also locks it.
            if (GameAPI.Instance.GetPlayer_Stage().stage_data.ContainsKey(getWayKey.ToString()))
            {
                if(!(GameAPI.Instance.GetPlayer_Stage().stage_data.GetData(getWayKey.ToString()).stage.ContainsKey(getWayId)))
                {
                    isLock = true;
                }
            }
            else
            {
                isLock = true;
            }

            // Keys other than 1 to 3 skip SetUI, but the lock visuals applied after the branches
            // still follow isLock.
            switch (getWayKey)
            {
                case 1:
                    SetUI("gamelobby_icon_story", Localization.GetString("010000047"), GetStageName(), "99e05e", isLock);
                    break;
                case 2:
                    SetUI("gamelobby_icon_story", Localization.GetString("010000048"), GetStageName(), "99e05e", isLock);
                    break;
                case 3:
                    SetUI("gamelobby_icon_story", "修羅", GetStageName(), "99e05e", isLock);
                    break;
                default:
                    break;
            }
        }
        else if(getWayType == GetWayType.Shop)
        {
            SetUI("lobby_icon_shop01", Localization.GetString("026000033"), GetShopName(), "eef068", (_level < GetShopUnLockLv()));
        }
        else if(getWayType == GetWayType.Gacha)
        {
            // GetGachaName runs twice, once for the name and once for the lock test.
            SetUI("gamelobby_icon_gacha01", Localization.GetString("009000023"), GetGachaName(), "98f20b", GetGachaName() == string.Empty);
        }
        else if(getWayType == GetWayType.Challenge)
        {
            SetUI("gamelobby_icon_gacha01", Localization.GetString("016000056"), GetChallengeName(), "fd23e6", (_level < GetChallengeUnLockLv()));
        }
        else if(getWayType == GetWayType.Event)
        {
            // Event rows are never locked.
            SetUI("gamelobby_icon_activity", Localization.GetString("016000057"), GetEventName(), "ffb55d", false);
        }

        // Runs after every branch, so the lock tip, value text and button colours match isLock
        // even when SetUI was skipped.
        lockTip_text.gameObject.SetActive(isLock);
        lockTip_text.text = Localization.GetString("016000077");
        Utility.GetComponent<Text>(title_obj, "Value_Text").gameObject.SetActive(!isLock);

        Utility.GetComponent<Text>(go_btn, "Btn_Text").text = Localization.GetString("016000008");
        Utility.GetComponent<Text>(go_btn, "Btn_Text").color = isLock ? Color.gray : Utility.HexToColor("FDF48DFF");
        Utility.GetComponent<Image>(go_btn, "Btn_Image").color = isLock ? Color.gray : Color.white;
    }

    #endregion

    #region Button

    private void OnClickFunction(GameObject btn)
    {
        if(btn == go_btn)
        {
            // Taps on a locked row do nothing, not even the click sound.
            if (!isLock)
            { 
                AudioManager.Instance.PlayEffect("sys_ui_con02");
                GotoOtherPage();
            }
        }
    }


    #endregion

}
