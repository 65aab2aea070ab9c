/*
 * Provides a test panel for editing one party member's equipment. SetInfo stores the character id
 * and party index, fills one row per slot from GameplayTestManager's party data, and then shows
 * the panel. Start wires the confirm button and adds end-edit listeners to each row's level, star
 * and quality fields. Any edit runs ValueCheck, which limits the level, writes every row back
 * through SetEquipment, and redraws each row from the stored result. Confirm saves the party,
 * passes this panel to onConfirm, and hides it.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class EditorTest_Equip : MonoBehaviour
{
    public delegate void EquipDelegate(GameObject obj);
    /// <summary>
    /// EditorTest_Info assigns this callback; it receives this panel's GameObject after the party
    /// is saved.
    /// </summary>
    public EquipDelegate onConfirm;
    public GameObject confirm_Obj;
    /// <summary>
    /// One row per slot. The array position is the slot key passed to the party data and is also
    /// cast to ENUM.EquipType in SetEquip, so the row order must follow that enum.
    /// </summary>
    public GameObject[] equip_Objs;

    private string m_ID;
    /// <summary>
    /// Party slot number; it is turned into a string key for every party lookup.
    /// </summary>
    private int m_Index;

    public void SetInfo(string id, int index)
    {
        m_ID = id;
        m_Index = index;

        GameplayTestManager.PartyTest party = GameplayTestManager.Instance.Party;

        for (int i = 0; i < equip_Objs.Length; i++)
        {
            SetEquip(i, party.character.GetData(m_Index.ToString()).equipment.GetData(i.ToString()));
        }

        // The panel is activated last, so the fields are filled before it becomes visible. The
        // first activation also runs Start, which registers the listeners.
        gameObject.SetActive(true);
    }

    void Start()
    {
        EventListener.Get(confirm_Obj).onClick = OnClick;
        RegisterInputField();
    }

    private void RegisterInputField()
    {
        for (int i = 0; i < equip_Objs.Length; i++)
        {
            GameObject equip_Obj = equip_Objs[i];
            InputField levelField = Utility.GetComponent<InputField>(equip_Obj, "Level/InputField");
            InputField starField = Utility.GetComponent<InputField>(equip_Obj, "Star/InputField");
            InputField qualityField = Utility.GetComponent<InputField>(equip_Obj, "Quality/InputField");

            // Each loop pass declares its own field variables, so each lambda checks the field it
            // was attached to. The edited text argument is ignored because ValueCheck reads
            // target.text directly.
            levelField.onEndEdit.AddListener((string text) =>
            {
                ValueCheck(levelField);
            });

            starField.onEndEdit.AddListener((string text) =>
            {
                ValueCheck(starField);
            });

            qualityField.onEndEdit.AddListener((string text) =>
            {
                ValueCheck(qualityField);
            });
        }
    }

    private void ValueCheck(InputField target)
    {
        // The field is identified by its parent's name, and only the level is range-checked. For
        // example, "120" or "0" becomes "1". Star and quality values go through as parsed.
        if (target.transform.parent.name == "Level")
        {
            if (Utility.LoadInt(target.text) > 99 || Utility.LoadInt(target.text) <= 0)
            {
                target.text = "1";
            }
        }

        // Every row is pushed with its current field values, not only the edited one, so all slots
        // stay in step with the screen.
        for (int i = 0; i < equip_Objs.Length; i++)
        {
            GameObject equip_Obj = equip_Objs[i];
            InputField levelField = Utility.GetComponent<InputField>(equip_Obj, "Level/InputField");
            InputField starField = Utility.GetComponent<InputField>(equip_Obj, "Star/InputField");
            InputField qualityField = Utility.GetComponent<InputField>(equip_Obj, "Quality/InputField");

            int level = Utility.LoadInt(levelField.text);
            int star = Utility.LoadInt(starField.text);
            int quality = Utility.LoadInt(qualityField.text);

            GameplayTestManager.Instance.SetEquipment(m_Index.ToString(), i.ToString(), level, star, quality);

            GameplayTestManager.PartyTest party = GameplayTestManager.Instance.Party;
            // Reading the equipment back after SetEquipment redraws the row from stored data,
            // including the recalculated name and stat line.
            SetEquip(i, party.character.GetData(m_Index.ToString()).equipment.GetData(i.ToString()));
        }
    }

    private void SetEquip(int index, GameplayTestManager.PartyTest.Equipment equipment)
    {
        GameObject equip_Obj = equip_Objs[index];
        ENUM.EquipType type = (ENUM.EquipType)index;

        InputField idField = Utility.GetComponent<InputField>(equip_Obj, "ID/InputField");
        InputField levelField = Utility.GetComponent<InputField>(equip_Obj, "Level/InputField");
        InputField starField = Utility.GetComponent<InputField>(equip_Obj, "Star/InputField");
        InputField qualityField = Utility.GetComponent<InputField>(equip_Obj, "Quality/InputField");

        int level = equipment.level;
        int star = equipment.star_lv;
        int quality = equipment.quality_lv;
        // The equipment name depends on the star level, so a star edit can change both the ID
        // field and the Equip_Data looked up below.
        string id = DataManager.Instance.GetEquipName(m_ID, type, star);

        levelField.text = level.ToString();
        starField.text = star.ToString();
        qualityField.text = quality.ToString();
        idField.text = id;

        APIClass.Master_Data_Seldom.Equip_Data data = DataManager.Instance.GetEquipData(id);

        //計算裝備強化後的數值
        ENUM.StatType valueType = (ENUM.StatType)(int)data.value_type;

        Text statText = Utility.GetComponent<Text>(equip_Obj, "Stat/Stat_Text");

        string tmp = string.Empty;
        // Flat stats are shown through StatValue, and rate stats through RateValue with a "%"
        // suffix. Any other stat type leaves tmp empty, which blanks the stat text.
        switch (valueType)
        {
            case ENUM.StatType.p_atk:
                tmp = "物攻 : ";
                tmp += EquipStatManager.Instance.StatValue(id, level, star, quality, valueType);
                break;

            case ENUM.StatType.m_atk:
                tmp = "魔攻 : ";
                tmp += EquipStatManager.Instance.StatValue(id, level, star, quality, valueType);
                break;

            case ENUM.StatType.hp:
                tmp = "生命 : ";
                tmp += EquipStatManager.Instance.StatValue(id, level, star, quality, valueType);
                break;

            case ENUM.StatType.p_def:
                tmp = "物防 : ";
                tmp += EquipStatManager.Instance.StatValue(id, level, star, quality, valueType);
                break;

            case ENUM.StatType.m_def:
                tmp = "魔防 : ";
                tmp += EquipStatManager.Instance.StatValue(id, level, star, quality, valueType);
                break;

            case ENUM.StatType.p_atk_rate:
                tmp = "物攻率 : ";
                tmp += EquipStatManager.Instance.RateValue(id, level, star, quality, valueType) + "%";
                break;

            case ENUM.StatType.m_atk_rate:
                tmp = "魔攻率 : ";
                tmp += EquipStatManager.Instance.RateValue(id, level, star, quality, valueType) + "%";
                break;

            case ENUM.StatType.hp_rate:
                tmp = "生命上限 : ";
                tmp += EquipStatManager.Instance.RateValue(id, level, star, quality, valueType) + "%";
                break;
        }

        statText.text = tmp;
    }

    private void OnClick(GameObject obj)
    {
        if (obj == confirm_Obj)
        {
            // The party is saved before the owner is notified and the panel closes.
            GameplayTestManager.Instance.SaveParty();

            if (onConfirm != null)
            {
                onConfirm.Invoke(gameObject);
            }

            gameObject.SetActive(false);
        }
    }
}
