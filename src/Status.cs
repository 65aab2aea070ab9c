using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

/// <summary>
/// The row of status icons above one fighter, over its HP bar. It follows the fighter's onStatus:
/// a status with an icon (status_data.status_icon) shows while the fighter has it, the newest
/// first, at most MAX_ICONS of them.
/// </summary>
public class Status : MonoBehaviour
{
    private const int MAX_ICONS = 4;
    private const float ICON_GAP = 40f;

    private BasicAI m_AI;
    private List<string> m_StatusList = new List<string>();
    private List<GameObject> m_IconList = new List<GameObject>();

    /// <summary>
    /// A new row on the fighter, 280 units above it (the HP bar sits at 230).
    /// </summary>
    public static Status Add(BasicAI ai)
    {
        GameObject obj = new GameObject("Status", typeof(RectTransform));
        obj.transform.SetParent(ai.transform, false);
        obj.transform.localPosition = new Vector3(0f, 280f, 0f);
        obj.transform.localScale = new Vector3(1f, 1f, 1f);
        return obj.AddComponent<Status>();
    }

    public void Init(BasicAI ai)
    {
        m_AI = ai;
        m_AI.onStatus += OnStatus;
        Refresh();
    }

    private void OnStatus(string statusID, bool isRemoved)
    {
        var statusData = GameAPI.Instance.GetMaster_Data_Seldom().status_data;
        if (statusData == null || !statusData.ContainsKey(statusID) || !Utility.StringCheck(statusData.GetData(statusID).status_icon))
        {
            return;
        }

        m_StatusList.Remove(statusID);
        if (!isRemoved)
        {
            m_StatusList.Insert(0, statusID);
        }
        Refresh();
    }

    private void Refresh()
    {
        foreach (GameObject icon in m_IconList)
        {
            if (icon != null)
            {
                Destroy(icon);
            }
        }
        m_IconList.Clear();

        if (m_AI == null || m_AI.IsDead)
        {
            return;
        }

        var statusData = GameAPI.Instance.GetMaster_Data_Seldom().status_data;
        int count = Mathf.Min(MAX_ICONS, m_StatusList.Count);
        for (int i = 0; i < count; i++)
        {
            GameObject icon = new GameObject(m_StatusList[i], typeof(RectTransform), typeof(Image));
            icon.transform.SetParent(transform, false);
            icon.transform.localPosition = new Vector3((i - (count - 1) / 2f) * ICON_GAP, 0f, 0f);
            icon.GetComponent<Image>().sprite = SpriteManager.Instance.LoadSprite(statusData.GetData(m_StatusList[i]).status_icon);
            m_IconList.Add(icon);
        }
    }

    private void OnDestroy()
    {
        if (m_AI != null)
        {
            m_AI.onStatus -= OnStatus;
        }
    }
}
