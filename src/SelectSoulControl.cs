/*
 * Shows one soul slot in a selection view: with no data it shows the empty placeholder, otherwise
 * it fills the item widget and the name from the Soul_Data and, when asked, shows who holds the
 * soul.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using static ElneRo.Utility;
using static ElneRo.MonoBehaviourSingleton<GameAPI>;

public class SelectSoulControl : MonoBehaviour
{
    public GameObject empty_Obj, have_Obj;

    public GameObject soul_Obj;
    public Text soulName_Text;
    public GameObject nowEquipText_Obj;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// A null mData shows empty_Obj and hides have_Obj. nowEquipText_Obj changes only when data is
    /// given and showEquip is true, so otherwise it keeps its earlier visibility. A unit_id of 0
    /// hides the text; any other value shows the holder's name.
    /// </summary>
    public void SetInfo(APIClass.Player_Get_Soul_List.Soul_Data mData = null, bool showEquip = false)
    {
        have_Obj.SetActive(mData != null);
        empty_Obj.SetActive(mData == null);

        if (mData != null)
        {
            soul_Obj.GetComponent<Item_OneSlot2>().SetInfo(mData.item_id, 0, mData.star, ENUM.ItemOneSlotType.Item);
            soulName_Text.text = MonoBehaviourSingleton<DataManager>.Instance.GetItemName(mData.item_id);

            if (showEquip)
            {
                nowEquipText_Obj.SetActive(mData.unit_id != 0);
                if (mData.unit_id != 0)
                {
                    Utility.GetComponent<Text>(nowEquipText_Obj, "InfoTitle_Text").text = Localization.GetString("030000011");
                    Utility.GetComponent<Text>(nowEquipText_Obj, "InfoName_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterName(mData.unit_id);
                }
            }
        }
    }
}
