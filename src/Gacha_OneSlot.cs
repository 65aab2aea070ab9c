/*
 * Fills one reward slot from a gacha list entry, switching between a character head and an item
 * icon and recording a numeric Type and Talent for callers. The head icon starts transparent in
 * Awake and becomes opaque only when the head finishes loading; Reset clears it again.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Gacha_OneSlot : MonoBehaviour, IReset
{
    public GameObject item_obj;
    public GameObject char_obj;
    public RawImage icon_Image;
    public Image frame_Image;
    public Image rarityImage;
    public Image fragment_Image;

    private int m_Type;
    public int Type { get { return m_Type; } }

    private int m_Talent;
    public int Talent { get { return m_Talent; } }

    void Awake()
    {
        Utility.SetAlpha(icon_Image.transform, 0);
    }

    public void SetGachaOneSlotInfo(APIClass.Gacha_List.Reward_List info)
    {
        fragment_Image.gameObject.SetActive(false);

        if ((int)info.type == (int)ENUM.GACHA_REWARD_TYPE.Unit)
        {
            char_obj.SetActive(false);
            frame_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("frame_chr7");
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterHead((string)info.id, icon_Image, false, () => Utility.SetAlpha(icon_Image.transform, 1));
            rarityImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.GetRarityImage((string)info.id);
            // Type codes: 1 for units, 2 for items of type 3 or WEAPON, 3 for other items; any
            // other reward type leaves Type, Talent and the slot untouched.
            m_Type = 1;
            m_Talent = (int)MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData((string)info.id).talent;
            item_obj.SetActive(false);
            char_obj.SetActive(true);
        }
        else if ((int)info.type == (int)ENUM.GACHA_REWARD_TYPE.Item)
        {
            int itemType = MonoBehaviourSingleton<DataManager>.Instance.GetItemType((string)info.id);
            if (itemType == 3 || itemType == (int)ENUM.GACHA_ITEM_TYPE.WEAPON)
            {
                m_Type = 2;
                // For these items Talent comes from plus_img parsed as an integer, which throws
                // FormatException if it is not numeric; other items use quality.
                m_Talent = int.Parse(MonoBehaviourSingleton<DataManager>.Instance.GetItemData((string)info.id).plus_img);
                item_obj.GetComponent<Item_OneSlot2>().SetInfo((string)info.id, (int)info.quantity, (int)info.lv, ENUM.ItemOneSlotType.Item).EnableLongPressShowItemDetail();
            }
            else
            {
                m_Type = 3;
                m_Talent = MonoBehaviourSingleton<DataManager>.Instance.GetItemData((string)info.id).quality;
                // Other items get quantity and level 0 instead of the entry's own values.
                item_obj.GetComponent<Item_OneSlot2>().SetInfo((string)info.id, 0, 0, ENUM.ItemOneSlotType.Item).EnableLongPressShowItemDetail();
            }
            char_obj.SetActive(false);
            item_obj.SetActive(false);
            // Deactivating and then activating item_obj runs OnDisable and OnEnable on its
            // components even when it was already active.
            item_obj.SetActive(true);
        }
    }

    public void Reset()
    {
        icon_Image.texture = null;
        frame_Image.sprite = null;
        Utility.SetAlpha(icon_Image.transform, 0);
    }
}
