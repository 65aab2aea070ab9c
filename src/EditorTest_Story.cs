/*
 * Lets a tester pick a story type from a dropdown, enter a story id and play that story event.
 * SetInfo rebuilds the options from EventManager.StoryType and clears the id. The id is checked
 * against the month master data when it is edited and again before playing. Confirming hides this
 * panel and shows top_Obj again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static APIClass.Master_Data_Month;
using ElneRo;

public class EditorTest_Story : MonoBehaviour
{
    public GameObject top_Obj;

    public GameObject play_Obj;
    public GameObject confirm_Obj;

    public Dropdown dropDown;
    public InputField storyField;

    private int m_Index;

    public void SetInfo()
    {
        List<string> list = new List<string>();
        foreach (EventManager.StoryType item in System.Enum.GetValues(typeof(EventManager.StoryType)))
        {
            // Each option reads "number : name". The option's position is later used as that
            // number, which matches only while the enum values run 0, 1, 2… in order.
            int index = (int)item;
            string value = item.ToString();
            string setValue = string.Format("{0} : {1}", index, value);
            list.Add(setValue);
        }
        dropDown.ClearOptions();
        dropDown.AddOptions(list);
        m_Index = dropDown.value;
        storyField.text = string.Empty;
    }

    void Start()
    {
        EventListener.Get(confirm_Obj).onClick = OnClick;
        EventListener.Get(play_Obj).onClick = OnClick;
        dropDown.onValueChanged.AddListener((int value) =>
        {
            OnValueChanged(dropDown);
        });
        storyField.onEndEdit.AddListener((string value) =>
        {
            ValueCheck(storyField);
        });
    }

    private void Close()
    {
        top_Obj.SetActive(true);
        this.gameObject.SetActive(false);
    }

    private void OnValueChanged(Dropdown change)
    {
        m_Index = change.value;
        // Ids are looked up under the selected type, so the old id is cleared when the type
        // changes.
        storyField.text = string.Empty;
    }

    private void ValueCheck(InputField target)
    {
        if (!ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().story_data.ContainsKey(m_Index.ToString()) ||
            !ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().story_data.GetData(m_Index.ToString()).story.ContainsKey(target.text))
        {
            target.text = "劇情ID輸入錯誤";
        }
    }

    private void OnClick(GameObject obj)
    {
        if (obj == confirm_Obj)
        {
            Close();
        }
        else if (obj == play_Obj)
        {
            // Checks both keys again, since the field may now hold the error message that
            // ValueCheck wrote.
            if (ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().story_data.ContainsKey(m_Index.ToString()) &&
                ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().story_data.GetData(m_Index.ToString()).story.ContainsKey(storyField.text))
            {
                // The coroutine runs on this component, so Close deactivates this object and stops
                // an event that is still playing.
                StartCoroutine(ElneRo.MonoBehaviourSingleton<EventManager>.Instance.PlayEvent((EventManager.StoryType)m_Index, storyField.text));
            }
        }
    }

}
