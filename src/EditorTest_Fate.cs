/*
 * Provides a test panel that switches a party member's fates on or off and shows the resulting
 * stat totals. SetInfo fills each row's ID from the master fate list for the character and sets
 * its toggle from the party's stored flags. On the first call it builds one pooled label per
 * StatType other than None, then refreshes the values. Toggle changes are sent to
 * GameplayTestManager.SetFate and refresh the labels. Confirm notifies onConfirm, calls SetOther
 * for the slot, and hides the panel.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class EditorTest_Fate : MonoBehaviour
{
    public delegate void FateDelegate(GameObject obj);
    public FateDelegate onConfirm;
    public GameObject text_Obj;
    public GameObject confirm_Obj;
    public GameObject[] fate_Objs;

    private string m_ID;
    private int m_Index;

    private const string OBJ_NAME = "EditorTest_Fate_Obj";
    /// <summary>
    /// Pooled stat labels. Each object's name holds its StatType name, which UpdateStat parses back
    /// to choose the value.
    /// </summary>
    List<GameObject> m_TextList = new List<GameObject>();

    public void SetInfo(string id, int index)
    {
        m_ID = id;
        m_Index = index;

        GameplayTestManager.PartyTest party = GameplayTestManager.Instance.Party;
        GameplayTestManager.PartyTest.Character character = party.character.GetData(m_Index.ToString());

        for (int i = 0; i < fate_Objs.Length; i++)
        {
            SetFate(i, character.fate[i]);
        }

        // Labels are built only while the list is empty, so reopening the panel does not add a
        // second set.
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
        RegisterToggle();
    }

    private void GenerateStat(ENUM.StatType type)
    {
        GameObject obj = PoolManager.Instance.SpawnInList(OBJ_NAME, text_Obj, m_TextList);
        obj.name = type.ToString();
        obj.transform.SetParent(text_Obj.transform.parent);
        obj.SetActive(true);
        m_TextList.Add(obj);
    }

    private void UpdateStat()
    {
        for (int i = 0; i < m_TextList.Count; i++)
        {
            Text text = m_TextList[i].GetComponent<Text>();
            ENUM.StatType type = (ENUM.StatType)Enum.Parse(typeof(ENUM.StatType), m_TextList[i].name);
            float value = DataManager.Instance.GetFakeFateStatValue(m_ID, type);

            // The label key is "0370000" followed by the two-digit enum value. For example, a type
            // with value 3 gives "037000003".
            text.text = $"{ Localization.GetString("0370000" + ((int)type).ToString("00")) } : <color=#56f2a6> { value } </color>";

        }
    }

    private void SetFate(int index, bool isOn)
    {
        // Row i shows fates[i] from the master data, and its toggle reflects character.fate[i].
        InputField inputField = Utility.GetComponent<InputField>(fate_Objs[index], "ID/InputField/");
        inputField.text = GameAPI.Instance.GetMaster_Data_Char().char_fate_data.GetData(m_ID).fates[index];

        Toggle toggle = Utility.GetComponent<Toggle>(fate_Objs[index], "Toggle");
        toggle.isOn = isOn;
    }

    private void RegisterToggle()
    {
        for (int i = 0; i < fate_Objs.Length; i++)
        {
            GameObject fate_Obj = fate_Objs[i];

            Toggle toggle = Utility.GetComponent<Toggle>(fate_Obj, "Toggle");

            // Copying i gives each closure its own index. Capturing the loop variable would give
            // every listener the final value, fate_Objs.Length.
            int index = i;

            toggle.onValueChanged.AddListener((bool isOn) =>
            {
                OnValueChanged(toggle, index);
            });
        }
    }

    private void OnValueChanged(Toggle toggle, int index)
    {
        GameplayTestManager.Instance.SetFate(m_Index.ToString(), index, toggle.isOn);

        UpdateStat();
    }

    private void OnClick(GameObject obj)
    {
        if (onConfirm != null)
        {
            onConfirm.Invoke(gameObject);
        }

        // The owner is notified before SetOther runs for this party slot.
        GameplayTestManager.Instance.SetOther(m_Index.ToString());

        gameObject.SetActive(false);
    }
}
