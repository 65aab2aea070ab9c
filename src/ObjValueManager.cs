/*
 * Fills labelled UI rows and shows a character's star rating by spawning one pooled "SlotObj" per
 * star. Spawned stars are tracked in a static list shared by all callers. ResetStarSlot must
 * therefore run before stars are shown for another character, or the new stars are added to the
 * old ones.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class ObjValueManager : ElneRo.MonoBehaviourSingleton<ObjValueManager> {
    static private List<GameObject> m_slotObjects = new List<GameObject>();
    private readonly string STAROBJ = "SlotObj";

    public void SetText(GameObject go, string title, string value)
    {
        ElneRo.Utility.GetComponent<Text>(go, "Title_Text").text = title;
        // Rows without a Value_Text child put the value into the first child of Title_Text
        // instead.
        if (ElneRo.Utility.GetComponent<Text>(go, "Value_Text") == null)
        {
            ElneRo.Utility.GetComponent<Text>(go, "Title_Text").transform.GetChild(0).GetComponent<Text>().text = value;
        }
        else
        {
            ElneRo.Utility.GetComponent<Text>(go, "Value_Text").text = value;
        }
    }

    public void SetText(GameObject go, string title, string content, string content2)
    {
        ElneRo.Utility.GetComponent<Text>(go, "Title_Text").text = title;
        ElneRo.Utility.GetComponent<Text>(go, "Value_Text").text = content;
        ElneRo.Utility.GetComponent<Text>(go, "PlusValue_Text").text = content2;
    }

    public void SetStarSlot(string charId, GameObject slot_obj)
    {
        var char_data = DataManager.Instance.GetUnitData(charId);
        for(int i = 0; i < char_data.star_lv; i++)
        {
            // Each star takes slot_obj's parent, position and scale, so the stars become siblings
            // of the template object.
            GameObject slot = PoolManager.Instance.SpawnInList(STAROBJ, slot_obj, m_slotObjects);
            slot.SetActive(true);
        }
    }

    public void ResetStarSlot()
    {
        PoolManager.Instance.DespawnList(STAROBJ, m_slotObjects);
    }
}
