/*
 * Shows an inventory item as an icon, a quality frame and count text. One SetInfo overload shows
 * the plain count, and the other shows "count/need" and turns the text red when the count is
 * short. Awake registers OnClick with EventListener. UpdateCountText redraws the plain count after
 * itemCount changes.
 */
using APIClass;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Item_Control : MonoBehaviour
{
    /// <summary>
    /// 道具物件
    /// </summary>
    public Image itemImage;
    public Image itemBgImage;
    public Text countText;

    public Master_Data_Daily.Item_Data itemDetailInfo;
    public int itemCount;

    string itemId;

    private void Awake()
    {
        EventListener.Get(gameObject).onClick += OnClick;
    }

    void OnClick(GameObject go)
    {
    }

    /// <summary>
    /// 單純物品
    /// </summary>
    public void SetInfo(string id, int count, Master_Data_Daily.Item_Data item_data)
    {
        itemId = id;
        gameObject.name = id;
        itemCount = count;
        itemDetailInfo = item_data;

        gameObject.name = id;
        countText.text = itemCount.ToString();
        itemImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(item_data.icon_resource);
        // The frame sprite is the base name followed by the item's quality; for example, quality 2
        // gives the base name plus "2".
        itemBgImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.ITEM_FRAME_BASE_SPRITE_NAME + item_data.quality);
    }

    /// <summary>
    /// 可合成
    /// </summary>
    public void SetInfo(string id, int count, int need, Master_Data_Daily.Item_Data item_data)
    {
        itemId = id;
        gameObject.name = id;
        itemCount = count;
        itemDetailInfo = item_data;

        gameObject.name = id;
        // For example, count 3 and need 5 give "3/5", and because 3 < 5 the text turns red.
        countText.text = itemCount + "/" + need;
        if (itemCount < need)
        {
            countText.color = Color.red;
        }
        itemImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(item_data.icon_resource);
        itemBgImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.ITEM_FRAME_BASE_SPRITE_NAME + item_data.quality);
    }

    /// <summary>
    /// This writes only itemCount, so it replaces any "count/need" text set by the other SetInfo
    /// overload.
    /// </summary>
    public void UpdateCountText()
    {
        countText.text = itemCount.ToString();
    }
}
