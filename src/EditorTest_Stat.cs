/*
 * Shows a party member's computed battle stats and power in a read-only test panel. SetInfo
 * converts the member's party entry into a CharacterStatManager.Data and prints the id and power.
 * It spawns one pooled text row per stat type on first use, fills every row and shows the panel.
 * Each value comes from CharacterStatManager combined with StatusManager buffs for the member's
 * ai. Several rates are capped by limits read from the formula table. Confirming only notifies
 * onConfirm and hides the panel.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class EditorTest_Stat : MonoBehaviour
{
    public Text id_Text;
    public Text power_Text;

    public GameObject text_Obj;
    public GameObject confirm_Obj;

    public delegate void StatDelegate(GameObject obj);
    public StatDelegate onConfirm;

    private const string OBJ_NAME = "EditorTest_Stat_Obj";

    private string m_ID;
    private int m_Index;

    /// <summary>
    /// Built in SetInfo from the party entry. UpdateStat reads every stat from it and is called
    /// only from SetInfo, after this is set.
    /// </summary>
    private CharacterStatManager.Data m_Data;

    private List<GameObject> m_TextList = new List<GameObject>();

    public void SetInfo(string id, int index)
    {
        m_ID = id;
        m_Index = index;
        var party = ElneRo.MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character.GetData(m_Index.ToString());
        m_Data = ElneRo.MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(party);

        id_Text.text = "ID : " + m_ID;
        // Power is computed from m_Data, so m_Data has to be built on the line above first.
        power_Text.text = "戰力 : " + ElneRo.MonoBehaviourSingleton<CharacterStatManager>.Instance.Power(m_Data, false);

        if (m_TextList.Count == 0)
        {
            foreach (var item in (ENUM.StatType[])System.Enum.GetValues(typeof(ENUM.StatType)))
            {
                if (item == ENUM.StatType.None)
                    continue;

                GenerateStat(item);
            }
        }

        UpdateStat();

        this.gameObject.SetActive(true);
    }

    void Start()
    {
        EventListener.Get(confirm_Obj).onClick = OnClick;
    }

    void Update()
    {

    }

    private void GenerateStat(ENUM.StatType type)
    {
        GameObject obj = ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(OBJ_NAME, text_Obj, m_TextList);
        obj.name = type.ToString();
        obj.transform.SetParent(text_Obj.transform.parent);
        obj.SetActive(true);
        m_TextList.Add(obj);
    }

    private void UpdateStat()
    {
        for (int i = 0; i < m_TextList.Count; ++i)
        {
            Text text = m_TextList[i].GetComponent<Text>();
            // The row name set in GenerateStat is the StatType member name; Enum.Parse throws for
            // any other name.
            ENUM.StatType type = (ENUM.StatType)System.Enum.Parse(typeof(ENUM.StatType), m_TextList[i].name);

            float value = 0;

            switch (type)
            {
                case ENUM.StatType.p_atk:
                    value = ElneRo.MonoBehaviourSingleton<CharacterStatManager>.Instance.PhysicalAtk(m_Data);
                    break;
                case ENUM.StatType.m_atk:
                    value = ElneRo.MonoBehaviourSingleton<CharacterStatManager>.Instance.MagicalAtk(m_Data);
                    break;
                case ENUM.StatType.p_def:
                    value = ElneRo.MonoBehaviourSingleton<CharacterStatManager>.Instance.PhysicalDef(m_Data);
                    break;
                case ENUM.StatType.m_def:
                    value = ElneRo.MonoBehaviourSingleton<CharacterStatManager>.Instance.MagicalDef(m_Data);
                    break;
                case ENUM.StatType.hp:
                    // HP is the base stat value plus the flat buff value StatusManager holds for
                    // the member's ai.
                    value = ElneRo.MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(m_Data, type) + ElneRo.MonoBehaviourSingleton<StatusManager>.Instance.GetBuffValue(m_Data.ai, type, false);
                    break;
                case ENUM.StatType.crit_rate:
                    float cir = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().formula_table_data.GetData("cri_mtp").formula_value;
                    int cri_max = ElneRo.Utility.LoadInt(ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().formula_table_data.GetData("cri_max").formula_value);
                    float cri_rate = ElneRo.MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, type, false);
                    // Crit rate is RateValue scaled by the formula's cri_mtp and clamped to
                    // 0..cri_max; e.g. cri_mtp 0.5, RateValue 120 and cri_max 50 give min(60, 50)
                    // = 50.
                    value = Mathf.Clamp(cir * ElneRo.MonoBehaviourSingleton<CharacterStatManager>.Instance.RateValue(m_Data, cri_rate, ENUM.StatType.crit_rate), 0, cri_max);
                    break;
                case ENUM.StatType.crit_resist_rate:
                    int defcri_max = ElneRo.Utility.LoadInt(ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().formula_table_data.GetData("defcri_max").formula_value);
                    float defcri_rate = ElneRo.MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, type, false);
                    // Crit resist has no multiplier: RateValue is clamped straight to
                    // 0..defcri_max.
                    value = Mathf.Clamp(ElneRo.MonoBehaviourSingleton<CharacterStatManager>.Instance.RateValue(m_Data, defcri_rate, ENUM.StatType.crit_resist_rate), 0, defcri_max);
                    break;
                case ENUM.StatType.hit_rate:
                    int hit_base = ElneRo.Utility.LoadInt(ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().formula_table_data.GetData("hit_base").formula_value);
                    int hit_max = ElneRo.Utility.LoadInt(ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().formula_table_data.GetData("hit_max").formula_value);
                    float hit_rate = ElneRo.MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, type, false);
                    // Hit rate adds hit_base before clamping to 0..hit_max; e.g. hit_base 80,
                    // RateValue 30 and hit_max 100 give min(110, 100) = 100.
                    value = Mathf.Clamp(hit_base + ElneRo.MonoBehaviourSingleton<CharacterStatManager>.Instance.RateValue(m_Data, hit_rate, ENUM.StatType.hit_rate), 0, hit_max);
                    break;
                case ENUM.StatType.dodge_rate:
                    int dodge_base = ElneRo.Utility.LoadInt(ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().formula_table_data.GetData("dodge_base").formula_value);
                    int dodge_max = ElneRo.Utility.LoadInt(ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().formula_table_data.GetData("dodge_max").formula_value);
                    float dodge_rate = ElneRo.MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, type, false);
                    // Dodge follows the hit pattern, using dodge_base and dodge_max.
                    value = Mathf.Clamp(dodge_base + ElneRo.MonoBehaviourSingleton<CharacterStatManager>.Instance.RateValue(m_Data, dodge_rate, ENUM.StatType.dodge_rate), 0, dodge_max);
                    break;
                case ENUM.StatType.pm_atk:
                case ENUM.StatType.pm_def:
                case ENUM.StatType.penetration:
                    // These three take a flat buff value and go through SkillValue, unlike the
                    // rate-based default branch.
                    float buffValue = ElneRo.MonoBehaviourSingleton<StatusManager>.Instance.GetBuffValue(m_Data.ai, type, false);
                    value = ElneRo.MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillValue(m_Data, buffValue, type);
                    break;
                default:
                    // Every other type combines its buff rate through SkillRate. None is excluded
                    // here, though GenerateStat never creates a None row.
                    if (type != ENUM.StatType.None)
                    {
                        float buffRate = ElneRo.MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, type, false);
                        value = ElneRo.MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillRate(m_Data, buffRate, type);
                    }
                    break;
            }

            // Uses the same label key scheme as the other panels: "0370000" plus the two-digit
            // type number.
            text.text = string.Format("{0} : <color=#56f2a6> {1} </color>", ElneRo.Localization.GetString("0370000" + ((int)type).ToString("00")), value);

        }
    }

    private void OnClick(GameObject obj)
    {
        // Only the confirm object closes the panel; nothing in the party data is written from
        // here.
        if(obj == confirm_Obj)
        {
            if (onConfirm != null)
            {
                onConfirm(this.gameObject);
            }
            this.gameObject.SetActive(false);
        }
    }
}
