/*
 * Lets a tester edit a party member's favorite level and see the relationship stats that level
 * gives. SetInfo reads the member from GameplayTestManager, fills the level field and spawns one
 * pooled text row per stat type on first use. It then refreshes the rows and shows the panel.
 * Ending an edit writes the level back through SetFavoriteLV and refreshes the rows. Confirming
 * notifies onConfirm, calls SetOther and hides the panel.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class EditorTest_Relationship : MonoBehaviour
{
    public delegate void RelationshipDelegate(GameObject obj);
    public RelationshipDelegate onConfirm;
    
    public GameObject text_Obj;
    public GameObject confirm_Obj;

    public InputField levelField;

    /// <summary>
    /// Party slot kept as a string, the key form that GetData and the manager setters take.
    /// </summary>
    private string m_Index;
    private string m_ID;

    private const string OBJ_NAME = "EditorTest_Relationship_Obj";

    /// <summary>
    /// Kept across SetInfo calls, so rows are spawned only while it is still empty.
    /// </summary>
    private List<GameObject> m_TextList = new List<GameObject>();

    public void SetInfo(string id, int index)
    {
        m_Index = index.ToString();
        m_ID = id;
        var party = ElneRo.MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character.GetData(m_Index.ToString());

        //更新角色等級
        levelField.text = party.favorite_lv.ToString();

        //產生好感度屬性
        if (m_TextList.Count == 0)
        {
            foreach (ENUM.StatType type in System.Enum.GetValues(typeof(ENUM.StatType)))
            {
                if (type == ENUM.StatType.None)
                    continue;

                GenerateStat(type);
            }
        }

        //更新角色屬性
        UpdateStat();

        //激活視窗
        this.gameObject.SetActive(true);
    }

    void Start()
    {
        EventListener.Get(confirm_Obj).onClick = OnClick;
        levelField.onEndEdit.AddListener((string value) =>
        {
            ValueCheck(levelField);
        });
    }

    private void GenerateStat(ENUM.StatType type)
    {
        GameObject obj = ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(OBJ_NAME, text_Obj, m_TextList);
        // UpdateStat gets the stat type back with Enum.Parse on this name, so any other name would
        // make it throw.
        obj.name = type.ToString();
        obj.transform.SetParent(text_Obj.transform.parent);
        obj.SetActive(true);
        m_TextList.Add(obj);
    }

    private void UpdateStat()
    {
        var party = ElneRo.MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character.GetData(m_Index.ToString());

        for (int i = 0; i < m_TextList.Count; ++i)
        {
            Text text = m_TextList[i].GetComponent<Text>();
            ENUM.StatType type = (ENUM.StatType)System.Enum.Parse(typeof(ENUM.StatType), m_TextList[i].name);
            float value = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetCharRelationshipStat(m_ID, type, (int)party.favorite_lv);
            // The label key is "0370000" plus the type's number padded to two digits, e.g. type 7
            // gives "037000007".
            text.text = string.Format("{0} : <color=#56f2a6> {1} </color>", ElneRo.Localization.GetString("0370000" + ((int)type).ToString("00")), value);
        }
    }

    private void ValueCheck(InputField target)
    {
        int value = ElneRo.Utility.LoadInt(target.text);
        // Negative input is clamped to 0 before it is stored; UpdateStat then reads the level back
        // from the party data.
        value = value < 0 ? 0 : value;
        ElneRo.MonoBehaviourSingleton<GameplayTestManager>.Instance.SetFavoriteLV(m_Index, value);
        UpdateStat();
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
