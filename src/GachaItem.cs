/*
 * Fills one gacha reward entry's UI from a reward: the item's name and localized description are
 * looked up by its id, and the icon slot gets the whole reward.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaItem : MonoBehaviour
{
    public Text name_Text;
    public Text description_Text;
    public Gacha_OneSlot item_icon;


    /// <summary>
    /// 아이템 정보를 세팅한다
    /// </summary>
    public void SetInfo(APIClass.Gacha_List.Reward_List info)
    {
        name_Text.text = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetItemName(info.id);
        // The item data's description_1 is passed through Localization.GetString before display.
        description_Text.text = ElneRo.Localization.GetString(ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetItemData(info.id).description_1);
        item_icon.GetComponent<Gacha_OneSlot>().SetGachaOneSlotInfo(info);
    }
}
