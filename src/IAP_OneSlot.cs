using UnityEngine;
using UnityEngine.UI;
using ElneRo;

/// <summary>
/// One quartz pack card of the purchase screen: name, quartz and bonus quartz, the store's price
/// for its product id and a tag for discount or subscription packs. IAP_Main reads ID and
/// ProductID when the card is tapped.
/// </summary>
public class IAP_OneSlot : MonoBehaviour, IReset
{
    public Text name_Text;
    public Text quartz_Text;
    public Text bonus_Text;
    public Text price_Text;
    public RawImage icon_RawImage;
    public GameObject discount_Obj;
    public GameObject subscription_Obj;

    private string m_ID;
    private string m_ProductID;

    /// <summary>
    /// Key of the pack in Player_Buy_Quartz_List.
    /// </summary>
    public string ID { get { return m_ID; } }

    /// <summary>
    /// Store product id of the pack.
    /// </summary>
    public string ProductID { get { return m_ProductID; } }

    /// <summary>
    /// key is the pack's key and index its place in the list (the card's art follows the pack's
    /// image, so the place is not shown).
    /// </summary>
    public void SetInfo(string key, int index, APIClass.Player_Buy_Quartz_List.Buy_Quartz_List data)
    {
        m_ID = key;
        m_ProductID = data.product_id;

        name_Text.text = Localization.GetString(data.name);
        quartz_Text.text = data.quartz.ToString();
        bonus_Text.gameObject.SetActive(data.quartz_bonus > 0);
        bonus_Text.text = "+" + data.quartz_bonus.ToString();
        price_Text.text = GetPrice(data.product_id);

        discount_Obj.SetActive(data.type == (int)IAP_Main.Product.Discount);
        subscription_Obj.SetActive(data.type == (int)IAP_Main.Product.Subscription);

        if (Utility.StringCheck(data.image))
        {
            AssetBundleManager.Instance.LoadUI(data.image, icon_RawImage);
        }
    }

    /// <summary>
    /// The price the store reported for the product, with its currency symbol; empty when the
    /// store did not list it.
    /// </summary>
    private static string GetPrice(string productId)
    {
        foreach (API.Product product in MonoBehaviourSingleton<API>.Instance.GetProductInfo().products)
        {
            if (product.id == productId)
            {
                return product.currencySymbol + product.price;
            }
        }
        return string.Empty;
    }

    public void Reset()
    {
        m_ID = string.Empty;
        m_ProductID = string.Empty;
        icon_RawImage.texture = null;
    }
}
