/*
 * Popup for choosing a guild's join rule and minimum join level. SetInfo supplies the starting
 * values, and In rebuilds the rule labels and displays them. The arrows cycle the rule through the
 * integers 1 to 3 and step the level by 5 between 0 and the master-data maximum, wrapping at both
 * ends. Confirm sends both values; on success the main guild panel receives them with
 * GuildSetting.SetSetting and the popup closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using ElneRo;
using ENUM;

public class Popup_ApplyGuildLimitSetting : GamePanel
{
    public Text titleText;
    public Text joinLimitTitleText;
    public Text lvLimitTitleText;
    public Text targetJoinTypeText;
    public Text lvText;

    public GameObject joinLimitLeftBtnObj;
    public GameObject joinLimitRightBtnObj;
    public GameObject lvLimitLeftBtnObj;
    public GameObject lvLimitRightBtnObj;
    public GameObject closeBtnObj;
    public GameObject confirmBtnObj;

    GuildSetting targetJoinType;
    int lv;
    Dictionary<GuildSetting, string> joinLimitStrDic = new Dictionary<GuildSetting, string>();

    /// <summary>
    /// Button handlers and fixed labels are set once per instance; the values that change per
    /// opening are refreshed in In.
    /// </summary>
    private void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("024000054");
        joinLimitTitleText.text = Localization.GetString("024000110");
        lvLimitTitleText.text = Localization.GetString("024000111");
        Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("016000005");
    }
    void RegisterBtnsEvent()
    {
        EventListener.Get(joinLimitLeftBtnObj).onClick = OnClickFunction;
        EventListener.Get(joinLimitRightBtnObj).onClick = OnClickFunction;
        EventListener.Get(lvLimitLeftBtnObj).onClick = OnClickFunction;
        EventListener.Get(lvLimitRightBtnObj).onClick = OnClickFunction;
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
    }

    public override void In()
    {
        // Cleared and refilled on each opening so Add never meets an existing key.
        SetJoinDic();

        RefreshAllValueText();
        base.In();
    }

    void RefreshAllValueText()
    {
        RefreshJoinLimitText();
        RefreshLvLimitText();
    }

    void RefreshJoinLimitText()
    {
        // Hides the level row while the rule is CanNotJoin. targetJoinType must be one of the
        // three keys from SetJoinDic, or the lookup throws.
        lvText.transform.parent.gameObject.SetActive(targetJoinType != GuildSetting.CanNotJoin);
        targetJoinTypeText.text = joinLimitStrDic[targetJoinType];
    }
    void RefreshLvLimitText()
    {
        // A level of 0 shows a localized label instead of the number.
        string lvValue = (lv == 0) ? Localization.GetString("024000109") : lv.ToString();
        lvText.text = lvValue;
    }

    public override void SetInfo(params object[] _data)
    {
        // Expects _data[0] to hold the rule and _data[1] the level.
        targetJoinType = (GuildSetting)_data[0];
        lv = Utility.LoadInt(_data[1]);
    }


    void SetJoinDic()
    {
        joinLimitStrDic.Clear();
        joinLimitStrDic.Add(GuildSetting.CanNotJoin, Localization.GetString("024000005"));//不可加入
        joinLimitStrDic.Add(GuildSetting.CanJoin, Localization.GetString("024000010"));//設定可加入
        joinLimitStrDic.Add(GuildSetting.Free, Localization.GetString("024000011"));//可隨意加入
    }




    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == closeBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.ApplyGuildLimitSetting);
        }
        else if (clickedObj == joinLimitLeftBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // Steps down and wraps: 2 becomes 1, and 1 becomes 3.
            targetJoinType = (GuildSetting)((int)targetJoinType - 1 <= 0 ? 3 : ((int)targetJoinType - 1));
            RefreshJoinLimitText();
        }
        else if (clickedObj == joinLimitRightBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // Steps up and wraps: 2 becomes 3, and 3 becomes 1.
            targetJoinType = (GuildSetting)((int)targetJoinType + 1 >= 4 ? 1 : ((int)targetJoinType + 1));
            RefreshJoinLimitText();
        }
        else if (clickedObj == lvLimitLeftBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // Steps down by 5 and wraps to the maximum below 0, so 10 becomes 5 and 0 becomes the
            // maximum.
            lv = lv - 5 < 0 ? (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.corps_set_level_max : lv - 5;
            RefreshLvLimitText();

        }
        else if (clickedObj == lvLimitRightBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // Steps up by 5 and wraps to 0 past the maximum. With a maximum of 60, 55 becomes 60
            // and 60 becomes 0; a maximum not divisible by 5 is skipped over.
            lv = lv + 5 > (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.corps_set_level_max ? 0 : lv + 5;
            RefreshLvLimitText();
        }
        else if (clickedObj == confirmBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // The callback reads the fields when it runs, so it passes on their values at that
            // time; on failure the popup stays open.
            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Setting((int)targetJoinType, lv,
               (isSuccess, errorCode, userData) =>
               {
                   if (isSuccess)
                   {
                       //設定可自動加入後，在設定選單中顯示相關資訊
                       MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.Guild, PanelType.Main, GuildSetting.SetSetting, targetJoinType, lv);
                       MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.ApplyGuildLimitSetting);
                   }
               }, lockButton: true);
        }
    }
}
