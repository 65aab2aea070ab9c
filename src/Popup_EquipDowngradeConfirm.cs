using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using ElneRo;

/// <summary>
/// 裝備降星提示視窗
/// </summary>
public class Popup_EquipDowngradeConfirm : GamePanel
{
    #region Variable
    #region Public
    public Text title_text;
    public GameObject closeBtn;
    public GameObject confirmBtn;
    public TextPic cost_Text;

    public GameObject[] material_Obj;
    #endregion Public

    #region Private
    private int m1_back;
    private int m2_back;
    private string m1_id = string.Empty;
    private string m2_id = string.Empty;
    private int star_lv_after_downgrade;
    #endregion Private
    #endregion Variable

    #region UnityMethod
    void Start()
    {
        EventListener.Get(closeBtn).onClick = new EventListener.VoidDelegate(OnClickFunction);
        EventListener.Get(confirmBtn).onClick = new EventListener.VoidDelegate(OnClickFunction);
        //中文化
        Utility.GetComponent<Text>(closeBtn, "Text").text = Localization.GetString("005000037");
        Utility.GetComponent<Text>(confirmBtn, "Text").text = Localization.GetString("016000005");
    }
    #endregion UnityMethod

    #region LogicMethod
    public void OnClickFunction(GameObject obj)
    {
        if (obj == closeBtn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            //不換          
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.EquipDowngradeConfirm);
        }

        else if (obj == confirmBtn)
        {
            // The materials are returned only when the star-down succeeds: the board runs this
            // refund from the server's answer. If the board named "EquipUpgradeBoard" is not in
            // the scene, Find returns null, and the materials are never granted.
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            //換
            GameObject.Find("EquipUpgradeBoard").GetComponent<Equip_Upgrade>().AcceptDownGrade(() =>
            {
                //給予返還的素材
                DataManager.Instance.AddPlayerItem(m1_id, m1_back);
                // The second material is granted only when its count is nonzero, which also covers the
                // case where SetInfo found no second id.
                if (m2_back != 0)
                {
                    DataManager.Instance.AddPlayerItem(m2_id, m2_back);
                }
            });

            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.EquipDowngradeConfirm);
        }
    }

    /// <summary>
    /// SetInfo expects six entries: quartz cost, first material id and count, second material id and
    /// count, and the star level after downgrade. A missing index throws before any field is set.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        star_lv_after_downgrade = Utility.LoadInt(_data[5], 0);
        title_text.text = Localization.GetString("036000089");
        string equip_name = Utility.LoadString(_data[0], string.Empty);
        cost_Text.text = Localization.GetString("015000040", star_lv_after_downgrade.ToString(), equip_name);  //星數下降會導致\n屬性變動, 是否繼續進行?

        // Both slots are re-enabled on every call, because the previous call may have hidden the
        // second slot.
        material_Obj[0].SetActive(true);
        material_Obj[1].SetActive(true);

        m1_back = Utility.LoadInt(_data[2], 0);
        m1_id = Utility.LoadString(_data[1], string.Empty);
        material_Obj[0].GetComponent<Item_OneSlot2>().SetInfo(Utility.LoadString(_data[1], string.Empty), Utility.LoadInt(_data[2], 0), ENUM.ItemOneSlotType.Item).EnableLongPressShowItemDetail();
        // An empty second id clears m2_id and m2_back. Stale values from a previous item would
        // otherwise be refunded.
        if (Utility.StringCheck(Utility.LoadString(_data[3], string.Empty)))
        {
            material_Obj[1].GetComponent<Item_OneSlot2>().SetInfo(Utility.LoadString(_data[3], string.Empty), Utility.LoadInt(_data[4], 0), ENUM.ItemOneSlotType.Item).EnableLongPressShowItemDetail();
            m2_id = Utility.LoadString(_data[3], string.Empty);
            m2_back = Utility.LoadInt(_data[4], 0);
        }

        else
        {
            material_Obj[1].SetActive(false);
            m2_id = string.Empty;
            m2_back = 0;
        }
    }
    #endregion LogicMethod
}
