/*
 * Shows the current cave's active buffs as a pooled list. In sets the title, then populateBuffList
 * returns the previous rows to the pool and spawns one BuffListControl row for each key of the
 * cave's buff_list. Each row gets its name, info and icon from the master cave buff table and a
 * fourth value from the cave's own entry for that key. Clicking the background or the close button
 * closes the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Popup_CaveBuffList : GamePanel
{
    public Text title_Text;
    public GameObject buff_Obj;
    private const string BUFFOBJ = "buffobjlist";
    public GameObject bg_Obj;
    public GameObject clost_Btn;
    /// <summary>
    /// Rows spawned under the BUFFOBJ tag; despawned at the start of each refill so reopening does
    /// not add a second set.
    /// </summary>
    private List<GameObject> buffobjlist = new List<GameObject>();
    private void Start()
    {
        // Both objects share one handler, which closes the popup whichever of them was clicked.
        EventListener.Get(bg_Obj).onClick = OnClickFunction;
        EventListener.Get(clost_Btn).onClick = OnClickFunction;
    }
    private void Update()
    {

    }
    public override void In()
    {
        title_Text.text = Localization.GetString("031000026");
        populateBuffList();
        base.In();
    }
    public void populateBuffList()
    {
        PoolManager.Instance.DespawnList(BUFFOBJ, buffobjlist);
        foreach (string _key in GameAPI.Instance.GetCave_Current().buff_list.Keys)
        {
            GameObject buffobj = PoolManager.Instance.SpawnInList(BUFFOBJ, buff_Obj, buffobjlist);
            // Name, info and icon come from three separate lookups of the same key in the master
            // table; the last argument is the value the current cave stores under that key.
            buffobj.GetComponent<BuffListControl>().SetBuffList(GameAPI.Instance.GetMaster_Data_Seldom().cave_buff_data.GetData(_key).buff_name,
                GameAPI.Instance.GetMaster_Data_Seldom().cave_buff_data.GetData(_key).buff_info,
                GameAPI.Instance.GetMaster_Data_Seldom().cave_buff_data.GetData(_key).status_icon,
                GameAPI.Instance.GetCave_Current().buff_list[_key]
                );
            buffobj.SetActive(true);
        }
    }
    private void OnClickFunction(GameObject btn)
    {
        AudioManager.Instance.PlayEffect("sys_ui_clo");
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CaveBuffList);
    }
}
