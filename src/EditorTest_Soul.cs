/*
 * Edits the souls equipped on a party member and shows the soul stats for the character id.
 * SetInfo copies each slot's stored id and level into its ID and Level fields. It spawns one
 * pooled text row per stat type on first use, refreshes the rows and shows the panel. Ending an
 * edit in either field validates it, merges it with the slot's stored values and writes the slot
 * back through SetSoul. Confirming notifies onConfirm, calls SetOther and hides the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class EditorTest_Soul : MonoBehaviour
{
    public delegate void SoulDelegate(GameObject obj);
    public SoulDelegate onConfirm;

    public GameObject text_Obj;
    public GameObject confirm_Obj;
    public GameObject[] soul_Objs;

    private const string OBJ_NAME = "EditorTest_Soul_Obj";

    private string m_ID;
    private int m_Index;

    /// <summary>
    /// Kept across SetInfo calls; rows are spawned only while it is empty. Each row is named after
    /// the StatType that UpdateStat parses back.
    /// </summary>
    private List<GameObject> m_TextList = new List<GameObject>();

    public void SetInfo(string id, int index)
    {
        m_ID = id;
        m_Index = index;

        for (int i = 0; i < soul_Objs.Length; ++i)
        {
            SetSoul(i);
        }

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
        RegisterInputField();
    }

    private void RegisterInputField()
    {
        for (int i = 0; i < soul_Objs.Length; ++i)
        {
            GameObject obj = soul_Objs[i];
            InputField idField = Utility.GetComponent<InputField>(obj, "ID/InputField");
            InputField levelField = Utility.GetComponent<InputField>(obj, "Level/InputField");
            // Copy of the loop counter. A for variable is shared by every iteration, so lambdas
            // that captured i would all see soul_Objs.Length when they run.
            int index = i;
            idField.onEndEdit.AddListener((string value) =>
            {
                ValueCheck(idField, index);
            });

            levelField.onEndEdit.AddListener((string value) =>
            {
                ValueCheck(levelField, index);
            });
        }
    }

    private void SetSoul(int index)
    {
        var party = ElneRo.MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character.GetData(m_Index.ToString());

        InputField idField = Utility.GetComponent<InputField>(soul_Objs[index], "ID/InputField");
        InputField levelField = Utility.GetComponent<InputField>(soul_Objs[index], "Level/InputField");

        idField.text = party.soul.GetData(index.ToString()).id;
        levelField.text = party.soul.GetData(index.ToString()).lv.ToString();
    }

    private void ValueCheck(InputField target, int index)
    {
        var party = ElneRo.MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character.GetData(m_Index.ToString());
        // Starts from the slot's stored id and level, so the value not being edited is written
        // back unchanged.
        string id = party.soul.GetData(index.ToString()).id;
        int level = party.soul.GetData(index.ToString()).lv;

        if (target.transform.parent.name == "Level")
        {
            // Input above 99, or 0 and below, makes the field show "0" and sends level 1.
            if (Utility.LoadInt(target.text) > 99 || Utility.LoadInt(target.text) <= 0)
            {
                target.text = "0";
                level = 1;
            }
            else
            {
                level = Utility.LoadInt(target.text);
            }
        }
        else if (target.transform.parent.name == "ID")
        {
            // An id is kept only if it is a key of soul_star_data; otherwise it is cleared. When
            // Utility.StringCheck accepts the text, the field also shows an error message.
            if (ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_star_data.ContainsKey(target.text))
            {
                id = target.text;
            }
            else if (Utility.StringCheck(target.text))
            {
                target.text = "ID輸入錯誤";
                id = string.Empty;
            }
            else
            {
                id = string.Empty;
            }
        }
        // Slots are read with 0-based string keys but passed to SetSoul as index + 1; e.g. slot 0
        // is read as "0" and written as 1.
        ElneRo.MonoBehaviourSingleton<GameplayTestManager>.Instance.SetSoul(m_Index.ToString(), id, level, (index + 1));
        UpdateStat();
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
            ENUM.StatType type = (ENUM.StatType)System.Enum.Parse(typeof(ENUM.StatType), m_TextList[i].name);

            // The value is looked up from the character id and stat type alone.
            float value = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetSoulStatValue(m_ID, type);
            text.text = string.Format("{0} : <color=#56f2a6> {1} </color>", ElneRo.Localization.GetString("0370000" + ((int)type).ToString("00")), value);
        }
    }

    private void OnClick(GameObject obj)
    {
        if (onConfirm != null)
        {
            onConfirm(this.gameObject);
        }
        ElneRo.MonoBehaviourSingleton<GameplayTestManager>.Instance.SetOther(m_Index.ToString());
        this.gameObject.SetActive(false);
    }
}
