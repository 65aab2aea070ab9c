/*
 * Fills a popup that describes one character skill from a level and a skill master record, writing
 * icon, name, level, use cost, type, target, range and description into named child Text
 * components. Cost and description numbers come from the character master's effect data, reached
 * through the GameAPI singleton. SwitchValue scales those numbers by the stored level, so SetInfo
 * sets lv first, before any SwitchValue call. The close button, wired in Start, plays a sound and
 * asks PanelManager to close the SkillInfo popup.
 */
using System;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///   スキル情報ポップアップ
/// </summary>
public class Popup_SkillInfo : GamePanel
{
    private void Start()
    {
        EventListener.Get(this.close_btn).onClick += this.OnClickFunction;
    }

    public override void In()
    {
        base.In();
    }

    public override void SetInfo(params object[] _data)
    {
        // A level of "0" is treated as "1", so scaled values fall back to the base parameter,
        // since (1 - 1) times the growth parameter is 0.
        this.lv = _data[0].LoadString().Equals("0") ? "1" : _data[0].LoadString();
        var skillData = (APIClass.Master_Data_Char.Skill_Data) _data[1];

        this.icon_image.sprite =
            MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite((string) skillData.skill_icon);
        this.name_text.text = this.GetInfoString(skillData.name.ToString());
        this.lv_obj.GetComponent<Text>("SkillLevelTitle_Text").text = Localization.GetString("033000004");
        this.lv_obj.GetComponent<Text>("SkillLevel_Text").text = lv.ToString();

        this.useCost_obj.GetComponent<Text>("SkillUseCostTitle_Text").text = Localization.GetString("036000066");

        var effectKey = string.Empty;
        // When the skill has no effect ids, costType stays 0 and the cost row is hidden; otherwise
        // only the first effect id decides the cost.
        var costType = 0;
        if (skillData.skill_effect_id != null && skillData.skill_effect_id.Length > 0)
        {
            effectKey = (string) skillData.skill_effect_id[0];
            costType = (int) MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().effect_data
                .GetData(effectKey).cost_type;
        }

        // Types 1 and 2 use different format keys with the same effect's skill_cost; any other
        // value leaves the cost row's text as it was.
        switch (costType)
        {
            case 0:
                this.useCost_obj.SetActive(false);
                break;
            case 1:
                this.useCost_obj.GetComponent<Text>("SkillUseCost_Text").text = Localization.GetString("036000067",
                    MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().effect_data.GetData(effectKey)
                        .skill_cost);
                break;
            case 2:
                this.useCost_obj.GetComponent<Text>("SkillUseCost_Text").text = Localization.GetString("036000068",
                    MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().effect_data.GetData(effectKey)
                        .skill_cost);
                break;
        }

        this.type_obj.GetComponent<Text>("Title_Text").text = Localization.GetString("036000060");
        // Each skill_type from 0 to 3 picks its own localized label; other values leave Value_Text
        // unchanged.
        switch ((int) skillData.skill_type)
        {
            case 0:
                this.type_obj.GetComponent<Text>("Value_Text").text = Localization.GetString("036000065");
                break;
            case 1:
                this.type_obj.GetComponent<Text>("Value_Text").text = Localization.GetString("036000145");
                break;
            case 2:
                this.type_obj.GetComponent<Text>("Value_Text").text = Localization.GetString("036000064");
                break;
            case 3:
                this.type_obj.GetComponent<Text>("Value_Text").text = Localization.GetString("036000063");
                break;
        }

        this.target_obj.GetComponent<Text>("Title_Text").text = Localization.GetString("036000061");
        this.target_obj.GetComponent<Text>("Value_Text").text = Localization.GetString((string) skillData.target_type_text);
        this.range_obj.GetComponent<Text>("Title_Text").text = Localization.GetString("036000062");
        this.range_obj.GetComponent<Text>("Value_Text").text = Localization.GetString((string) skillData.target_count_text);

        // Index j pairs a value type with an effect id, and the resulting strings become the
        // format arguments of the localized description_1 text.
        var value1Text = new string[skillData.skill_desc_type_1.Length];
        for (var j = 0; j < skillData.skill_desc_effectid_1.Length; j++)
        {
            value1Text[j] = this.SwitchValue(skillData.skill_desc_type_1[j], skillData.skill_desc_effectid_1[j]);
        }

        var description =
            Localization.GetString(skillData.description_1.ToString(), value1Text) +
            "\n";
        // The first line always ends with a newline, and a second line is appended only when
        // skill_desc_type_2 is present.
        if (skillData.skill_desc_type_2 != null)
        {
            var value2Text = new string[skillData.skill_desc_type_2.Length];
            for (var j = 0; j < skillData.skill_desc_effectid_2.Length; j++)
            {
                value2Text[j] = this.SwitchValue(skillData.skill_desc_type_2[j], skillData.skill_desc_effectid_2[j]);
            }

            description += Localization.GetString(skillData.description_2.ToString(), value2Text);
        }

        this.description_text.text = description;
    }

    /// <summary>
    /// Types 0 to 2 give a base parameter plus (level - 1) times a growth parameter: with
    /// parameter_a 10 and parameter_b 2 at level 3, the value is 10 + 2 * 2 = 14. Type 3 asks
    /// CharacterStatManager for a cooldown reduction, and any other type yields "0".
    /// </summary>
    private string SwitchValue(int type, int effectKey)
    {
        var effect = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().effect_data.GetData(effectKey.ToString());
        float _value = 0;
        switch(type)
        {
            case 0:
                // ■パラメータa
                _value = (float) effect.parameter_a + (this.lv.LoadInt() - 1) * (float) effect.parameter_b;
                break;
            case 1:
                // ■パラメータf
                _value = (float) effect.parameter_f + (this.lv.LoadInt() - 1) * (float) effect.parameter_g;
                break;
            case 2:
                // ■パラメータc
                _value = (float) effect.parameter_c + (this.lv.LoadInt() - 1) * (float) effect.parameter_e;
                break;
            case 3:
                // ■CT（クールダウンタイム）減少
                var char_Id = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).char_id;
                _value = MonoBehaviourSingleton<CharacterStatManager>.Instance.CDReductionTime(MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(char_Id, MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(char_Id)), effectKey.ToString());
                break;
        }

        // The float is formatted with the current culture's default format.
        return _value.ToString();
    }

    /// <summary>
    ///   ローカライズされた文字列を取得します.
    /// </summary>
    private string GetInfoString(string key)
    {
        return Localization.GetString(key);
    }

    /// <summary>
    ///   ウィンドウを閉じる.
    /// </summary>
    private void OnClickFunction(GameObject btn)
    {
        // The close sound is played before the popup is closed.
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopup(ENUM.PopPanelType.SkillInfo);
    }

    #region Serialize Field

    /// <summary>
    ///   名前
    /// </summary>
    public Text name_text;

    /// <summary>
    /// Each object holds named child Text components, such as Title_Text and Value_Text, which
    /// SetInfo looks up by name.
    /// </summary>
    public GameObject type_obj;
    public GameObject target_obj;
    public GameObject range_obj;
    public GameObject lv_obj;
    public GameObject useCost_obj;

    /// <summary>
    ///   効果説明
    /// </summary>
    public Text description_text;

    public Image icon_image;

    /// <summary>
    ///   閉じるボタン
    /// </summary>
    public GameObject close_btn;

    /// <summary>
    ///   Lv
    /// </summary>
    private string lv;

    #endregion SerializeField
}
