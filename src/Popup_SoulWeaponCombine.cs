/*
 * Popup that combines copies of one soul weapon at one level into the next level. SetInfo stores
 * the target entry, and In then fills the labels and calls SetSoulWeaponInfo. SetSoulWeaponInfo
 * draws the before and after slots, the owned and needed counts, the coin cost and the stat
 * change, and resets the chosen combine count to 1. The plus and minus buttons step that count
 * between 1 and maxNum and recompute the needed items and coins. Combining sends a level-up
 * request; on success the list is fetched again, and OnRefresh redraws this popup and the soul
 * weapon main panel.
 */
using System;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Popup_SoulWeaponCombine : GamePanel
{
    //目標data
    public APIClass.Player_Get_Lng_List.Lng_Data targetData;

    public GameObject beforeSoulWeapon;
    public GameObject afterSoulWeapon;
    public GameObject r_beforeSoulWeapon;
    public GameObject r_afterSoulWeapon;
    public Text soulWeaponName_Text;
    public Text ownCount_Text;
    public Text needCount_Text;
    public Text topTitle_Text;
    public Text tipTitle_Text;
    public Text combine_Text;
    public Text infoTitle_Text;

    public const string GREENARROW = "member_icon_updatearrow";
    public const string REDARROW = "member_icon_declinearrow";

    public Text needCoinTitle_Text;
    public Text needCoin_Text;

    public GameObject close_Btn;
    public GameObject plus_Btn;
    public GameObject dec_Btn;
    public Text changeNum_Text;

    public GameObject plusValue_obj;


    public GameObject combine_Btn;

    private int needNumber;
    /// <summary>
    /// Number of combines chosen, each using rateNum copies. The plus and minus buttons keep it
    /// between 1 and maxNum, and every SetSoulWeaponInfo call resets it to 1.
    /// </summary>
    private int changeNum;
    /// <summary>
    /// ownNum / rateNum with integer division: owning 5 copies gives 2 possible combines, owning 1
    /// gives 0.
    /// </summary>
    private int maxNum;
    private int ownNum;

    /// <summary>
    /// Copies of the same weapon and level used up per combine.
    /// </summary>
    private int rateNum = 2;

    void Start()
    {
        EventListener.Get(close_Btn).onClick = OnClickFunction;
        EventListener.Get(plus_Btn).onClick = OnClickFunction;
        EventListener.Get(dec_Btn).onClick = OnClickFunction;
        EventListener.Get(combine_Btn).onClick = OnClickFunction;
    }

    public override void SetInfo(params object[] _data)
    {
        // Only the first argument is read, and it must be a Lng_Data or the cast throws.
        targetData = (APIClass.Player_Get_Lng_List.Lng_Data)_data[0];
    }

    public override void In()
    {
        Utility.GetComponent<Text>(combine_Btn, "Title_Text").text = Localization.GetString("030000009");
        topTitle_Text.text = Localization.GetString("030000032");
        tipTitle_Text.text = Localization.GetString("030000015");
        combine_Text.text = Localization.GetString("030000016");
        needCoinTitle_Text.text = Localization.GetString("030000017");

        infoTitle_Text.text = Localization.GetString("030000025");

        //目標資料
        SetSoulWeaponInfo(targetData);

        base.In();
    }

    protected override void OnIn()
    {
    }

    /// <summary>
    /// 設定靈擊武器相關資訊
    /// </summary>
    public void SetSoulWeaponInfo(APIClass.Player_Get_Lng_List.Lng_Data newData)
    {
        targetData = newData;

        // A gray tint marks a weapon already at the master-data level cap; the combine handler
        // repeats this check and does nothing at the cap.
        if (targetData.lv < MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.soul_weapon_lv_max)
        {
            Utility.SetColor(combine_Btn.transform, Color.white);
        }
        else
        {
            Utility.SetColor(combine_Btn.transform, Color.gray);
        }


        soulWeaponName_Text.text = MonoBehaviourSingleton<DataManager>.Instance.GetItemName(targetData.item_id);

        APIClass.Player_Get_Lng_List.Lng_Data afterData = new APIClass.Player_Get_Lng_List.Lng_Data();
        afterData.item_id = newData.item_id;
        afterData.lv = newData.lv + 1;
        afterData.unit_id = 0;

        // Both before slots show the current level and both after slots show level + 1; the count
        // text is hidden because one weapon is pictured.
        beforeSoulWeapon.GetComponent<Item_OneSlot2>().SetInfo(newData.item_id, 1, newData.lv, ENUM.ItemOneSlotType.Item).HideCountText();
        r_beforeSoulWeapon.GetComponent<Item_OneSlot2>().SetInfo(newData.item_id, 1, newData.lv, ENUM.ItemOneSlotType.Item).HideCountText();

        afterSoulWeapon.GetComponent<Item_OneSlot2>().SetInfo(newData.item_id, 1, newData.lv + 1, ENUM.ItemOneSlotType.Item).HideCountText();
        r_afterSoulWeapon.GetComponent<Item_OneSlot2>().SetInfo(newData.item_id, 1, newData.lv + 1, ENUM.ItemOneSlotType.Item).HideCountText();

        ownCount_Text.text = Localization.GetString("030000033", MonoBehaviourSingleton<DataManager>.Instance.GetSoulWeaponCount(targetData.item_id, targetData.lv) );
        ownNum = MonoBehaviourSingleton<DataManager>.Instance.GetSoulWeaponCount(targetData.item_id, targetData.lv);

        changeNum = 1;
        maxNum = ownNum / rateNum;
        needCount_Text.text = Localization.GetString("030000034", rateNum * changeNum);
        // Shows 0 rather than 1 when fewer than rateNum copies are owned; for example, owning 1
        // copy displays 0 while changeNum stays 1.
        changeNum_Text.text = rateNum * changeNum > ownNum ? "0" : changeNum.ToString();

        // Coin cost is item quality × (level + 1) × soul_weapon_coin_cost, with no changeNum
        // factor because changeNum is 1 here. For example, quality 3, level 2 and cost 100 give
        // 900.
        needCoin_Text.text = (MonoBehaviourSingleton<DataManager>.Instance.GetItemQuality(targetData.item_id) * (targetData.lv + 1) * (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.soul_weapon_coin_cost).ToString();


        // value_addition is looked up with the current level and the next level as string keys,
        // giving the stat before and after combining.
        plusValue_obj.GetComponent<PlusvalueControl>().SetPlusValue(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().soul_weapon_data.GetData(newData.item_id).value_type, MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().soul_weapon_data.GetData(newData.item_id).value_addition[newData.lv.ToString()], MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().soul_weapon_data.GetData(newData.item_id).value_addition[(newData.lv+1).ToString()], false, true);
        plusValue_obj.SetActive(true);
    }

    void Update()
    {
    }

    private void OnClickFunction(GameObject btn)
    {
        if (btn == close_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");

            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.SoulWeaponCombine);
            return;
        }
        if (btn == plus_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // Wraps upward: with maxNum 3 the count goes 1, 2, 3 and then back to 1.
            changeNum = (changeNum + 1) <= maxNum ? (changeNum + 1) : 1;
            needCount_Text.text = Localization.GetString("030000034", rateNum * changeNum);
            changeNum_Text.text = changeNum.ToString();

            // Same formula as in SetSoulWeaponInfo, scaled by changeNum: quality 3, level 2, cost
            // 100 and two combines give 1800.
            needCoin_Text.text = (MonoBehaviourSingleton<DataManager>.Instance.GetItemQuality(targetData.item_id) * (targetData.lv + 1) * (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.soul_weapon_coin_cost*changeNum).ToString();

            return;
        }
        if (btn == dec_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // Wraps downward: from 1 it jumps to maxNum, otherwise it steps down by one.
            changeNum = (changeNum - 1) <= 0 ? maxNum : (changeNum - 1);
            needCount_Text.text = Localization.GetString("030000034", rateNum * changeNum);
            changeNum_Text.text = changeNum.ToString();
            needCoin_Text.text = (MonoBehaviourSingleton<DataManager>.Instance.GetItemQuality(targetData.item_id) * (targetData.lv + 1) * (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.soul_weapon_coin_cost * changeNum).ToString();

            return;
        }
        if (btn == combine_Btn)
        {
            if (targetData.lv < MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.soul_weapon_lv_max)
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

                // The request needs at least two owned copies at this level; otherwise toast 2803
                // is shown. The amount sent is changeNum × rateNum, so three combines ask for 6
                // copies.
                if (targetData.lv < MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.soul_weapon_lv_max &&
                    MonoBehaviourSingleton<DataManager>.Instance.GetSoulWeaponCount( targetData.item_id, targetData.lv ) >= 2)
                {
                    MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Lv_Up(targetData.item_id, changeNum * rateNum, targetData.lv, OnPlayerSoulWeaponLvUp, true);
                }
                else
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("2803"), 1.0f);
                }
            }
            return;
        }
    }

    /// <summary>
    /// Only a successful level-up fetches the list again; on failure the popup stays as it is.
    /// </summary>
    void OnPlayerSoulWeaponLvUp(bool isSucess, int errorCode, System.Object mobj)
    {
        if (isSucess)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Get_Lng_List(OnRefresh, true);
        }
    }

    /// <summary>
    /// Calls SetSoulWeaponInfo with the same targetData object. That resets changeNum to 1 and
    /// reads the owned count from DataManager again after the fetch.
    /// </summary>
    void OnRefresh(bool isSucess, int errorCode, System.Object mobj)
    {
        if (isSucess)
        {
            // 合成確定，刷新資訊
            SetSoulWeaponInfo(targetData);
            // The focused character is read from the SoulWeapon main panel so that RefreshInfo
            // redraws that same character; the panel's weapon list is then filled again.
            int nowFocusCharacter = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).nowFocusCharacter;
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).RefreshInfo(nowFocusCharacter);

            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).PopulateWeapon(true);
        }
    }
}
