/*
 * Provides a test panel that picks the guardian in use and sets its level, saving both in
 * PlayerPrefs. SetInfo restores the saved choice and loads every guardian's saved level (default
 * 1). It marks each guardian unlocked, fills the dropdown, selects the guardian in use, shows its
 * level, builds the stat labels once, and refreshes them. Dropdown and level edits go to
 * DataManager and PlayerPrefs. Confirm calls SetOther for each occupied party slot and returns to
 * the top panel.
 */
using System;
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class EditorTest_Guardian : MonoBehaviour
{
    public GameObject top_Obj;
    public GameObject confirm_Obj;
    public GameObject text_Obj;
    public Dropdown dropDown;
    public InputField levelField;

    private const string OBJ_NAME = "EditorTest_Guardian_Obj";
    List<GameObject> m_TextList = new List<GameObject>();

    public void SetInfo()
    {
        // This key holds the chosen guardian id. Each guardian's level is stored separately under
        // "EditorTest_Guardian_" plus its id.
        string guardianUsing = PlayerPrefs.GetString("EditorTest_Guardian", string.Empty);
        if (Utility.StringCheck(guardianUsing))
        {
            DataManager.Instance.SetFakeGuardianUsing(guardianUsing);
        }

        List<string> list = new List<string>();
        APIClass.Player_Guardian temp = GameAPI.Instance.GetPlayer_Guardian();
        foreach (string id in temp.guardian_data.data_Dict.Keys)
        {
            list.Add(id);

            // The level and unlock flag are written onto the entries returned by GetData on the
            // player guardian data.
            temp.guardian_data.GetData(id).guardian_lv = PlayerPrefs.GetInt("EditorTest_Guardian_" + id, 1);
            temp.guardian_data.GetData(id).guardian_unlock = 1;
        }

        dropDown.ClearOptions();
        dropDown.AddOptions(list);

        // If no option matches the guardian in use, dropDown.value keeps its current index.
        for (int i = 0; i < dropDown.options.Count; i++)
        {
            if (dropDown.options[i].text == DataManager.Instance.GetUsingGuardian())
            {
                dropDown.value = i;
                break;
            }
        }

        // Whatever option ends up selected becomes the guardian in use, so DataManager and the
        // dropdown agree.
        DataManager.Instance.SetFakeGuardianUsing(dropDown.options[dropDown.value].text);

        levelField.text = temp.guardian_data.GetData(DataManager.Instance.GetUsingGuardian()).guardian_lv.ToString();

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
    }

    void Start()
    {
        EventListener.Get(confirm_Obj).onClick = OnClick;

        dropDown.onValueChanged.AddListener((int index) =>
        {
            OnValueChanged(dropDown);
        });

        levelField.onEndEdit.AddListener((string text) =>
        {
            ValueCheck(levelField);
        });
    }

    private void Close()
    {
        top_Obj.SetActive(true);
        gameObject.SetActive(false);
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
        // Guardian stats are recomputed before reading, so the labels reflect the latest guardian
        // and level.
        DataManager.Instance.SetGuardianStat();

        for (int i = 0; i < m_TextList.Count; i++)
        {
            Text text = m_TextList[i].GetComponent<Text>();
            ENUM.StatType type = (ENUM.StatType)Enum.Parse(typeof(ENUM.StatType), m_TextList[i].name);
            float value = DataManager.Instance.GetAllGuardianStat(type);

            text.text = $"{ Localization.GetString("0370000" + ((int)type).ToString("00")) } : <color=#56f2a6> { value } </color>";

        }
    }

    private void OnValueChanged(Dropdown change)
    {
        // The selection is stored both in DataManager and in PlayerPrefs, so the next SetInfo
        // restores it.
        DataManager.Instance.SetFakeGuardianUsing(change.options[change.value].text);

        PlayerPrefs.SetString("EditorTest_Guardian", change.options[change.value].text);
    }

    private void ValueCheck(InputField target)
    {
        int level = Utility.LoadInt(target.text);
        // Negative input is raised to 0, so "-5" becomes 0. There is no upper bound, and the field
        // text itself is not rewritten.
        level = level < 0 ? 0 : level;
        DataManager.Instance.SetFakeGuardianLevel(DataManager.Instance.GetUsingGuardian(), level);

        PlayerPrefs.SetInt("EditorTest_Guardian_" + DataManager.Instance.GetUsingGuardian(), level);

        UpdateStat();
    }

    private void OnClick(GameObject obj)
    {
        foreach (string index in GameplayTestManager.Instance.Party.character.data_Dict.Keys)
        {
            // An id of "0" marks an empty party slot, so only occupied slots are recalculated.
            if (GameplayTestManager.Instance.Party.character.GetData(index).id != "0")
            {
                GameplayTestManager.Instance.SetOther(index);
            }
        }

        Close();
    }
}
