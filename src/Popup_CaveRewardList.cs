/*
 * Lists the reward tiers for cave floors. In sets the title and spawns one RewardListControl row
 * for each multiple of 5 below cave_floor_max. OnIn scrolls the list back to the top, OnOut
 * returns the rows to the pool, and the close button closes the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Popup_CaveRewardList : GamePanel
{
    public Text title_Text;
    public GameObject close_Btn;
    public GameObject rewardList_Obj;
    private const string REWARDLIST = "rewardList_Obj";
    private List<GameObject> rewardlist = new List<GameObject>();
    public ScrollRect mScrollRect;
    private void Start()
    {
        EventListener.Get(close_Btn).onClick = OnClickFunction;
    }
    private void Update()
    {

    }
    public override void In()
    {
        title_Text.text = Localization.GetString("031000031");
        PopulateRewardList();
        base.In();
    }
    protected override void OnIn()
    {
        // A value of 1 puts the ScrollRect at the top.
        mScrollRect.verticalNormalizedPosition = 1;
    }
    protected override void OnOut()
    {
        // Rows are cleared here on close rather than at the start of PopulateRewardList.
        PoolManager.Instance.DespawnList(REWARDLIST, rewardlist);
    }
    public void PopulateRewardList()
    {
        // The loop runs from 1 to cave_floor_max - 1, so a max of 30 gives rows for 5, 10, 15, 20
        // and 25, with 30 itself left out.
        for (int i = 1; i < (int)GameAPI.Instance.GetMaster_Data_Sometimes().game_settings_table_data.cave_floor_max; i++)
        {
            if (i % 5 == 0)
            {
                GameObject rewardlistobj = PoolManager.Instance.SpawnInList(REWARDLIST, rewardList_Obj, rewardlist);
                rewardlistobj.GetComponent<RewardListControl>().SetRewardInfo(i);
                rewardlistobj.SetActive(true);
            }
        }
    }
    private void OnClickFunction(GameObject btn)
    {
        AudioManager.Instance.PlayEffect("sys_ui_clo");
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CaveRewardList);
    }
}
