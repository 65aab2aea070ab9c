/*
 * Lists the current cave's strong enemies. In sets the title, marks the main cave panel's
 * isAlreadySeeEnemy flag, and spawns one StrongEnemyControl row for each enemy_list key. OnOut
 * returns the rows to the pool, and the close button closes the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Popup_CaveStrongEnemy : GamePanel
{
    public Text title_Text;
    public GameObject strongEnemy_Obj;
    public GameObject close_Btn;
    private const string STRONGENEMY = "strongEnemy_Obj";
    private List<GameObject> strongenemyList = new List<GameObject>();
    private void Start()
    {
        EventListener.Get(close_Btn).onClick = OnClickFunction;
    }
    private void Update()
    {

    }
    public override void In()
    {
        title_Text.text = Localization.GetString("031000004");
        // The flag on the Cave main panel is set each time this popup opens, before the list is
        // built.
        PanelManager.Instance.GetPanelScript<Cave_Main>(ENUM.GamePanelType.Cave, ENUM.PanelType.Main).isAlreadySeeEnemy = true;
        PopulateEnemy();
        base.In();
    }
    protected override void OnOut()
    {
        PoolManager.Instance.DespawnList(STRONGENEMY, strongenemyList);
    }
    private void PopulateEnemy()
    {
        foreach (string _key in GameAPI.Instance.GetCave_Current().enemy_list.data_Dict.Keys)
        {
            // Rows are despawned only in OnOut, so each In relies on the previous close having
            // emptied strongenemyList.
            GameObject strongenemyobj = PoolManager.Instance.SpawnInList(STRONGENEMY, strongEnemy_Obj, strongenemyList);
            strongenemyobj.GetComponent<StrongEnemyControl>().SetEnemyInfo(_key);
            strongenemyobj.SetActive(true);
        }
    }
    private void OnClickFunction(GameObject btn)
    {
        AudioManager.Instance.PlayEffect("sys_ui_clo");
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CaveStrongEnemy);
    }
}
