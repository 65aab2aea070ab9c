/*
 * Runs one entry in the soul weapon list. It keeps the entry's data, index and key, and shows the
 * item slot plus an equipped marker. A tap selects the weapon on the soul weapon panel without
 * replace semantics.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class SoulWeaponListObj : MonoBehaviour,IReset
{
    public GameObject soulWeapon_Obj;
    public GameObject selectFrame_Obj;
    public GameObject onEquip_Obj;
    public APIClass.Player_Get_Lng_List.Lng_Data mfocusdata;

    public int listindex;
    public string datakey;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Clears the inner item slot when the entry is reset through IReset.
    /// </summary>
    public void Reset()
    {
        soulWeapon_Obj.GetComponent<Item_OneSlot2>().Reset();
    }

    #region Pubilc Function
    public void SetInfo(APIClass.Player_Get_Lng_List.Lng_Data mdata, int index,string mdatakey)
    {
        listindex = index;
        mfocusdata = mdata;
        datakey = mdatakey;
        soulWeapon_Obj.GetComponent<Item_OneSlot2>().SetInfo(mdata.item_id, 0, mdata.lv,ENUM.ItemOneSlotType.Item,ItemClick);
        // The equipped marker shows whenever some unit wears the weapon (unit_id is not 0).
        onEquip_Obj.SetActive(mdata.unit_id != 0);
    }
    #endregion

    #region Private Function

    private void OnClickFucntion(GameObject btn)
    {
        PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).WeaponSelect(mfocusdata, false);
    }

    void ItemClick()
    {
        // Passes false, unlike SoulWeaponBoard, which passes true when selecting from a slot.
        PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).WeaponSelect(mfocusdata, false);
    }
    #endregion
}
