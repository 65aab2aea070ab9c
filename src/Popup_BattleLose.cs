using UnityEngine;
using UnityEngine.UI;
using ElneRo;

/// <summary>
/// Result screen of a lost battle: the stage's name and a continue button that leaves the battle
/// for the menu (Loading_Main then returns to the screen the battle was entered from). The back key
/// does the same.
/// </summary>
public class Popup_BattleLose : GamePanel
{
    public Text stageName_Text;
    public Text continue_Text;
    public GameObject continue_Obj;

    private string m_StageID;
    private bool m_IsLeaving;

    private void Awake()
    {
        EventListener.Get(continue_Obj).onClick = OnClickFunction;
        continue_Text.text = Localization.GetString("009000028");
    }

    /// <summary>
    /// data[0]: the id of the stage that was lost.
    /// </summary>
    public override void SetInfo(params object[] data)
    {
        m_StageID = data != null && data.Length > 0 ? Utility.LoadString(data[0]) : string.Empty;
    }

    public override void In()
    {
        m_IsLeaving = false;
        stageName_Text.text = Utility.StringCheck(m_StageID) && GameAPI.Instance.GetMaster_Data_Daily().stage_data.ContainsKey(m_StageID)
            ? DataManager.Instance.GetStageName(m_StageID)
            : string.Empty;
        GameManager.Instance.onBack = Leave;
        base.In();
    }

    private void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == continue_Obj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con01");
            Leave();
        }
    }

    private void Leave()
    {
        if (m_IsLeaving)
        {
            return;
        }
        m_IsLeaving = true;
        StartCoroutine(GameManager.Instance.LoadScene("Menu"));
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.BattleLose);
    }
}
