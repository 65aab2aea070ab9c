/*
 * Fills a party-screen panel with one character's level, combat power and stats. SetChar stores
 * the id, then loads that id's player unit and character master records from GameAPI before
 * SetCharInfo runs. SetCharInfo writes each value after a localized label into its Text field and
 * loads a matching icon sprite. The order matters because SetLv reads playerUnit, which is only
 * filled by GetOnlineMasterData.
 */
using ElneRo;
using ENUM;
using UnityEngine;
using UnityEngine.UI;

public class Party_CharInfo : MonoBehaviour
{
    APIClass.Master_Data_Char.Character_Data char_data;
    APIClass.Master_Data_Char.Char_Fate_Data charFate_data;

    /// <summary>
    /// Set by GetOnlineMasterData; SetLv and CheckValue read its lv, so it must be loaded before
    /// either runs.
    /// </summary>
    APIClass.Player_Unit.Unit_Data playerUnit;

    public Text power_Text;
    public Text level_Text;
    public Text attack_Text;
    public Text hp_Text;
    public Text pDef_Text;
    public Text mDef_Text;

    public Image power_Image;
    public Image level_Image;
    public Image attack_Image;
    public Image hp_Image;
    public Image pDef_Image;
    public Image mDef_Image;

    public GameObject fate_Obj;

    /// <summary>
    /// The one key used for every lookup in this panel.
    /// </summary>
    string m_ID;


    /// <summary>
    /// キャラのデータをセット
    /// </summary>
    /// <param name="charId"></param>
    public void SetChar(string charId)
    {
        //キャラをセットする
        m_ID = charId;

        // Must come before SetCharInfo, since SetLv inside it reads playerUnit.
        GetOnlineMasterData();
        SetCharInfo();

    }

    /// <summary>
    /// マスタデータを取得
    /// </summary>
    private void GetOnlineMasterData()
    {
        playerUnit = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(m_ID);

        char_data = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(m_ID);

        charFate_data = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_fate_data.GetData(m_ID);
    }

    /// <summary>
    /// マスタデータから計算する
    /// </summary>
    int CheckValue(float grow1, float initValue, float grow2, float grow3)
    {
        // Level 1 adds no growth term; e.g. grow1=2, lv=5, initValue=10, grow2=1, grow3=0.5 gives
        // (2*4 + 10*1) * 1.5 = 27.
        return (int)Mathf.Round((grow1 * ((int)playerUnit.lv - 1) + initValue * grow2) * (1 + grow3));
    }

    /// <summary>
    /// キャラの情報をセットする
    /// </summary>
    void SetCharInfo()
    {
        // Stats come from this converted DataManager unit data, not from the master records loaded
        // in GetOnlineMasterData.
        var data = CharacterStatManager.Instance.ConvertToData(m_ID, DataManager.Instance.GetUnitData(m_ID));

        SetLv();

        // Every career type other than PHYSICAL gets the magical attack label, value and icon 2.
        switch (DataManager.Instance.GetCharCareerType(m_ID))
        {
            case ENUM.CharCareerType.PHYSICAL:
                 {
                    attack_Text.text = Localization.GetString("036000034") + CharacterStatManager.Instance.PhysicalAtk(data);
                    attack_Image.sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 1);
                };
                break;

            default:
                {
                    attack_Text.text = Localization.GetString("036000035") + CharacterStatManager.Instance.MagicalAtk(data);
                    attack_Image.sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 2);
                };
                break;
        }

        hp_Text.text = Localization.GetString("036000036") + CharacterStatManager.Instance.StatValue(data, ENUM.StatType.hp);
        // Icon suffixes pair with stats: 0 power, 1 physical attack, 2 magical attack, 3 hp, 4
        // physical defense, 5 magical defense.
        hp_Image.sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 3);

        //物理防御
        pDef_Text.text = Localization.GetString("036000037") + CharacterStatManager.Instance.PhysicalDef(data);
        pDef_Image.sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 4);

        //魔法防禦
        mDef_Text.text = Localization.GetString("036000038") + CharacterStatManager.Instance.MagicalDef(data);
        mDef_Image.sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 5);


        SetPower();
                
        //画像をセットする
        power_Image.sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 0);

        // The level icon uses its own sprite name rather than the numbered series.
        level_Image.sprite = SpriteManager.Instance.LoadSprite("remaining_icon_fightingValue06");

    }

    /// <summary>
    /// 戦闘力をセットする
    /// </summary>
    void SetPower()
    {
        //戦闘力を処理
        int powerValue = DataManager.Instance.GetUnitPower(m_ID);

        //セットする
        power_Text.text = Localization.GetString("036000033") + powerValue;
    }

    /// <summary>
    /// キャラのレベルをセットする
    /// </summary>
    void SetLv()
    {
        //レベル
        level_Text.text = Localization.GetString("021000002") + playerUnit.lv;
    }


}
