/*
 * Shows and edits a party member's skill levels in a test panel. SetInfo fills each slot's ID
 * field from the character's skill list and its Level field from the party's skill_lvs, then shows
 * the panel. Ending an edit in a Level field range-checks the value, refreshes that slot and
 * stores the level through SetSkillLevel. Confirming saves the party, notifies onConfirm and hides
 * the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using static APIClass.Master_Data_Char;
using ElneRo;

public class EditorTest_Skill : MonoBehaviour
{
    public delegate void SkillDelegate(GameObject obj);
    public SkillDelegate onConfirm;

    public GameObject[] skill_Objs;
    public GameObject confirm_Obj;

    private string m_ID;
    private int m_Index;

    public void SetInfo(string id, int index)
    {
        m_ID = id;
        m_Index = index;
        var party = ElneRo.MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character.GetData(m_Index.ToString());

        for (int i = 0; i < skill_Objs.Length; ++i)
        {
            // skill_lvs must hold at least as many entries as skill_Objs has slots, or this
            // indexing throws.
            int level = (int)party.skill_lvs[i];
            SetSkill(i, level);
        }

        this.gameObject.SetActive(true);
    }

    void Start()
    {
        EventListener.Get(confirm_Obj).onClick = OnClick;
        RegisterInputField();
    }

    private void RegisterInputField()
    {
        for (int i = 0; i < skill_Objs.Length; ++i)
        {
            GameObject obj = skill_Objs[i];
            InputField idField = Utility.GetComponent<InputField>(obj, "ID/InputField");
            InputField levelField = Utility.GetComponent<InputField>(obj, "Level/InputField");

            // idField and levelField are declared inside the loop body, so each lambda captures
            // its own slot's field.
            idField.onEndEdit.AddListener((string value) =>
            {
                ValueCheck(idField);
            });

            levelField.onEndEdit.AddListener((string value) =>
            {
                ValueCheck(levelField);
            });
        }
    }

    private void ValueCheck(InputField target)
    {
        if (target.transform.parent.name == "Level")
        {
            // Anything outside 1–99 becomes "0"; e.g. typing 150 stores level 0, while typing 42
            // stores 42.
            if (Utility.LoadInt(target.text) > 99 || Utility.LoadInt(target.text) <= 0)
                target.text = "0";
        }

        for (int i = 0; i < skill_Objs.Length; ++i)
        {
            InputField levelField = Utility.GetComponent<InputField>(skill_Objs[i], "Level/InputField");

            // Finds the slot that owns the edited field by comparing references. Only a Level
            // field can match, and its index i is the skill slot passed on.
            if (levelField == target)
            {
                int level = Utility.LoadInt(target.text);
                SetSkill(i, level);

                ElneRo.MonoBehaviourSingleton<GameplayTestManager>.Instance.SetSkillLevel(m_Index.ToString(), i, level);
            }
        }
    }

    private void SetSkill(int index, int level)
    {
        ApiGenerator.Dict<Char_Skill_Data.Skill_List> char_Skill_Data = ElneRo.MonoBehaviourSingleton<SkillManager>.Instance.GetCharSkill(m_ID);
        // The skill entry is keyed by the slot index as a string, so slot 2 reads entry "2".
        Char_Skill_Data.Skill_List skill_List = char_Skill_Data.GetData(index.ToString());

        InputField idField = Utility.GetComponent<InputField>(skill_Objs[index], "ID/InputField");
        InputField levelField = Utility.GetComponent<InputField>(skill_Objs[index], "Level/InputField");

        idField.text = skill_List.skill_id;
        levelField.text = level.ToString();
    }

    private void OnClick(GameObject obj)
    {
        if (obj == confirm_Obj)
        {
            // Saves the party before onConfirm runs and before the panel hides.
            ElneRo.MonoBehaviourSingleton<GameplayTestManager>.Instance.SaveParty();

            if (onConfirm != null)
            {
                onConfirm(this.gameObject);
            }

            this.gameObject.SetActive(false);
        }
    }
}
