/*
 * Provides a test panel for editing a party member's practice levels and showing the practice stat
 * totals. SetInfo clears m_StatDict, then fills each practice row from the master practice data
 * for the character id, recording each stat key and its level in row order. It builds the stat
 * labels once and refreshes them. A level edit is limited to 1–99 (anything else becomes 0),
 * stored in the dictionary, sent to SetPracticeLevel, and followed by a refresh. Confirm notifies
 * onConfirm, calls SetOther, and hides the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class EditorTest_Practice : MonoBehaviour
{
    public delegate void PracticeDelegate(GameObject obj);
    public PracticeDelegate onConfirm;
    public GameObject text_Obj;
    public GameObject confirm_Obj;
    public GameObject[] practice_Objs;

    /// <summary>
    /// Kept as a string because it is used only as a party key.
    /// </summary>
    private string m_Index;
    private string m_ID;

    private const string OBJ_NAME = "EditorTest_Practice_Obj";
    List<GameObject> m_TextList = new List<GameObject>();
    /// <summary>
    /// Maps each practice stat key to its level. ValueCheck finds the key for a row by position
    /// with ElementAt(index), so the entries are expected in the same order SetPractice added them.
    /// </summary>
    Dictionary<string, int> m_StatDict = new Dictionary<string, int>();

    public void SetInfo(string id, int index)
    {
        m_StatDict.Clear();

        m_Index = index.ToString();
        m_ID = id;

        GameplayTestManager.PartyTest party = GameplayTestManager.Instance.Party;
        GameplayTestManager.PartyTest.Character character = party.character.GetData(m_Index);

        // The loop runs to the length of the stored practice levels, not to practice_Objs.Length.
        for (int i = 0; i < character.practice_lvs.Length; i++)
        {
            SetPractice(i, character.practice_lvs[i]);
        }

        if (m_TextList.Count == 0)
        {
            foreach (ENUM.StatType statType in Enum.GetValues(typeof(ENUM.StatType)))
            {
                if (statType != ENUM.StatType.None)
                {
                    GenerateStat(statType);
                }
            }
        }

        UpdateStat();

        gameObject.SetActive(true);
    }

    void Start()
    {
        EventListener.Get(confirm_Obj).onClick = OnClick;
        RegisterInputField();
    }

    private void RegisterInputField()
    {
        for (int i = 0; i < practice_Objs.Length; i++)
        {
            GameObject equip_Obj = practice_Objs[i];
            InputField levelField = Utility.GetComponent<InputField>(equip_Obj, "Level/InputField");

            int index = i;

            levelField.onEndEdit.AddListener((string text) =>
            {
                ValueCheck(levelField, index);
            });
        }
    }

    private void ValueCheck(InputField target, int index)
    {
        // ElementAt needs at least index + 1 entries, which means SetPractice must have recorded
        // this row.
        string id = m_StatDict.ElementAt(index).Key;
        int value = m_StatDict[id];

        if (target.transform.parent.name == "Level")
        {
            // A value inside 1–99 is kept, so "42" stores 42. Anything else, such as "150" or "0",
            // resets both the field and the stored level to 0.
            if (Utility.LoadInt(target.text) > 99 || Utility.LoadInt(target.text) <= 0)
            {
                target.text = "0";
                value = 0;
            }
            else
            {
                value = Utility.LoadInt(target.text);
            }

            m_StatDict[id] = value;

            // The whole dictionary is passed along with the single changed level.
            GameplayTestManager.Instance.SetPracticeLevel(m_Index, index, value, m_StatDict);
            UpdateStat();
        }
    }

    private void GenerateStat(ENUM.StatType type)
    {
        GameObject obj = PoolManager.Instance.SpawnInList(OBJ_NAME, text_Obj, m_TextList);
        obj.name = type.ToString();
        obj.transform.SetParent(text_Obj.transform.parent);
        obj.SetActive(true);
        m_TextList.Add(obj);
    }

    private void SetPractice(int index, int level)
    {
        ElneRo.ApiGenerator.Dict<APIClass.Master_Data_Char.Practice_Data> path = GameAPI.Instance.GetMaster_Data_Char().practice_data;

        InputField idField = Utility.GetComponent<InputField>(practice_Objs[index], "ID/InputField");
        InputField levelField = Utility.GetComponent<InputField>(practice_Objs[index], "Level/InputField");

        // A character id with no practice data leaves the row unchanged and adds no dictionary
        // entry.
        if (path.ContainsKey(m_ID))
        {
            // Row index picks the index-th key of this character's value_type dictionary.
            string data_ID = path.GetData(m_ID).value_type.data_Dict.ElementAt(index).Key;

            m_StatDict[data_ID] = level;
            levelField.text = level.ToString();
            // The label key is built from the stat key as a two-digit number. For example, "5"
            // gives "037000005".
            idField.text = Localization.GetString("0370000" + Utility.LoadInt(data_ID).ToString("00"));
        }
    }

    private void UpdateStat()
    {
        for (int i = 0; i < m_TextList.Count; i++)
        {
            Text text = m_TextList[i].GetComponent<Text>();
            ENUM.StatType type = (ENUM.StatType)Enum.Parse(typeof(ENUM.StatType), m_TextList[i].name);
            float value = DataManager.Instance.GetPracticeStat(m_ID, type);

            text.text = $"{ Localization.GetString("0370000" + ((int)type).ToString("00")) } : <color=#56f2a6> { value } </color>";
        }
    }

    private void OnClick(GameObject obj)
    {
        if (onConfirm != null)
        {
            onConfirm.Invoke(gameObject);
        }

        GameplayTestManager.Instance.SetOther(m_Index);

        gameObject.SetActive(false);
    }
}
