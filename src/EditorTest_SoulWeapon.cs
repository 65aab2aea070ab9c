/*
 * Edits the soul weapons equipped on a party member and shows the soul weapon stats for the
 * character id. SetInfo copies each slot's stored id and level into its ID and Level fields. It
 * spawns one pooled text row per stat type the first time, refreshes them and shows the panel.
 * Ending an edit in either field validates the input, combines it with the slot's stored values
 * and saves the slot through SetSoulWeapon. Confirming notifies onConfirm, calls SetOther and
 * hides the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class EditorTest_SoulWeapon : MonoBehaviour
{
    public delegate void SoulWeaponDelegate(GameObject obj);
    public SoulWeaponDelegate onConfirm;

    public GameObject text_Obj;
    public GameObject confirm_Obj;
    public GameObject[] sw_Objs;

    private const string OBJ_NAME = "EditorTest_SoulWeapon_Obj";

    private string m_ID;
    private int m_Index;

    /// <summary>
    /// Survives between SetInfo calls, so rows are spawned once. Each row's name is the StatType
    /// that UpdateStat parses back.
    /// </summary>
    private List<GameObject> m_TextList = new List<GameObject>();

    public void SetInfo(string id, int index)
    {
        m_ID = id;
        m_Index = index;

        for (int i = 0; i < sw_Objs.Length; ++i)
        {
            SetSoulWeapon(i);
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
        for (int i = 0; i < sw_Objs.Length; ++i)
        {
            GameObject obj = sw_Objs[i];
            InputField idField = Utility.GetComponent<InputField>(obj, "ID/InputField");
            InputField levelField = Utility.GetComponent<InputField>(obj, "Level/InputField");
            // The for counter is one variable for the whole loop. This per-iteration copy gives
            // each lambda its own slot number instead of sw_Objs.Length.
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

    private void SetSoulWeapon(int index)
    {
        var party = ElneRo.MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character.GetData(m_Index.ToString());

        InputField idField = Utility.GetComponent<InputField>(sw_Objs[index], "ID/InputField");
        InputField levelField = Utility.GetComponent<InputField>(sw_Objs[index], "Level/InputField");

        idField.text = party.soulWeapon.GetData(index.ToString()).id;
        levelField.text = party.soulWeapon.GetData(index.ToString()).lv.ToString();
    }

    private void ValueCheck(InputField target, int index)
    {
        var party = ElneRo.MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character.GetData(m_Index.ToString());
        // Begins from the stored id and level, so the field that was not edited keeps its saved
        // value when the slot is written.
        string id = party.soulWeapon.GetData(index.ToString()).id;
        int level = party.soulWeapon.GetData(index.ToString()).lv;

        if (target.transform.parent.name == "Level")
        {
            // Input above 99, or 0 and below, resets the field to "0" and stores level 0; e.g. 100
            // stores 0, while 37 stores 37.
            if (Utility.LoadInt(target.text) > 99 || Utility.LoadInt(target.text) <= 0)
            {
                target.text = "0";
                level = 0;
            }
            else
            {
                level = Utility.LoadInt(target.text);
            }
        }
        else if (target.transform.parent.name == "ID")
        {
            // The id is accepted only when it is a key of soul_weapon_data in Master_Data_Seldom.
            // Any other text clears the id, and it is replaced by an error message when
            // Utility.StringCheck accepts it.
            if(ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().soul_weapon_data.ContainsKey(target.text))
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
        // Reads use 0-based string keys, but SetSoulWeapon receives a 1-based slot; e.g. slot 2 is
        // read as "2" and written as 3.
        ElneRo.MonoBehaviourSingleton<GameplayTestManager>.Instance.SetSoulWeapon(m_Index.ToString(), id, level, (index + 1));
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

            // The value is looked up from only the character id and the stat type.
            float value = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetSoulWeaponStatValue(m_ID, type);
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
