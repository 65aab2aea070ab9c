using UnityEngine;
using ElneRo;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using System.Collections.Generic;
using CLASS;
using APIClass;
using ENUM;

public class TravelShop_Main : GamePanel
{
	// Title text
	public Text titleText;
	// Character RawImage
	public RawImage characterRawImage;
	// Background RawImage
	public RawImage background_RawImage;
	// Shop item layout GameObject
	public GameObject shopItemLayoutObj;
	// Shop item GameObject
	public GameObject shopItemObj;
	// Item Snap
	public ScrollSnap shopItemSnap;
	// Shop ScrollRect content
	public ScrollRect shopItemScrollRect;

	// left arrow button object
	public GameObject leftArrowBtnObj;
	// right arrow button object
	public GameObject rightArrowBtnObj;

	// Timer Title Text
	public Text timeLeftTitleText;
	// Timer Text
	public Text timeLeftText;

	// Enable check shop open timer or not
	private bool startCheckRefreshTime;
	private readonly int MAX_SHOP_ITEM_AMOUNT_IN_ONE_GROUP = 6;
	private readonly string SHOP_ITEM_OBJ_TAG = "SHOP_ITEM_OBJ";
	private readonly string SHOP_ITEM_LAYOUT_OBJ_TAG = "SHOP_ITEM_LAYOUT_OBJ_TAG"; 

	/// <summary>
	/// Holds every pooled item so that Reset and each rebuild can despawn all of them under
	/// SHOP_ITEM_OBJ_TAG before new ones are spawned.
	/// </summary>
	private List<GameObject> m_ShopItemObjList = new List<GameObject> ();
	private List<GameObject> m_ShopItemLayOutObjList = new List<GameObject> ();
	private void Awake ()
	{
		RegisterBtnEvent ();
		SetUILocalizationLabel ();
	}

	void Start ()
	{
		// Disable check shop open timer
		startCheckRefreshTime = false;
    }

	void Update ()
	{
		CheckGetTravelShopOpenStatus ();
	}

	/// <summary>
	/// Call in panel manager.
	/// </summary>
	public override void In (){
		MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground ("lobby_bg", background_RawImage);
		MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter ("116", characterRawImage);
		MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload (()=>{
			// The shop type 6 is requested; the reply is read back under SHOP_STORE_TYPE.Travel.
			GetShopInfo (new int[]{ 6 });
			// base.In runs only after preload finishes, so the panel opens with its assets ready.
			// The item request is only started here and may still be pending.
			base.In ();
		});
	}

	/// <summary>
	/// Call in SetIn of class GamePanel.
	/// </summary>
	protected override void OnIn ()
	{
		// Show background and character image
		Utility.SetAlpha (background_RawImage.transform, 1);
		Utility.SetAlpha (characterRawImage.transform, 1);
	}
	/// <summary>
	/// Call in SetOut and SetOutOnTop of class GamePanel.
	/// in scene change
	/// </summary>
	protected override void OnOut ()
	{
		// The textures are cleared and the pooled items returned, so the panel is rebuilt from
		// scratch on the next In.
		Reset ();
	}
	/// <summary>
	/// Reset This script all variable
	/// </summary>
	private void Reset(){
		// Hide background and character image
		Utility.SetAlpha (background_RawImage.transform, 0);
		Utility.SetAlpha (characterRawImage.transform, 0);
		// Clear background and character image
		background_RawImage.texture = null;
		characterRawImage.texture = null;			
        // Despawn shop item GameObject List
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SHOP_ITEM_OBJ_TAG, m_ShopItemObjList);
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SHOP_ITEM_LAYOUT_OBJ_TAG, m_ShopItemLayOutObjList);
    }
    /// <summary>
	/// Register all button event.
	/// </summary>
	private void RegisterBtnEvent ()
	{
		// ShopItemsSnap on page change function
		shopItemSnap.onPageChange += OnPageChange;
	}
	/// <summary>
	/// Call back on page change
	/// </summary>
	private void OnPageChange (int page)
	{
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
        // Set both left and right arrow button state on different situation
        leftArrowBtnObj.SetActive (page != 0);
		// MaxPage counts pages from 1, so the last page index is MaxPage - 1; with a single page
		// both arrows are hidden.
		rightArrowBtnObj.SetActive (page != shopItemSnap.MaxPage - 1);
	}
	/// <summary>
	/// Sets the localization label.
	/// </summary>
	private void SetUILocalizationLabel ()
	{
		titleText.text                                           = Localization.GetString ("001000057"); 
		timeLeftTitleText.text                                   = Localization.GetString ("001000058");
	}

	/// <summary>
	/// Get travel shop info from sever.
	/// </summary>
	/// <param name="shopType">Shop type.</param>
	private void GetShopInfo (int[] shopType)
	{
		// Disable timer
		startCheckRefreshTime = false;
		MonoBehaviourSingleton<DataManager>.Instance.Player_Shop_Info (
               shopType, OnGetShopInfo);
    }
    /// <summary>
	/// Get travel shop info callback
	/// </summary>
	/// <param name="isSuccess">Is Success.</param>
	/// <param name="errorCode">Error code.</param>
	/// <param name="userData">User data.</param>
	private void OnGetShopInfo (bool isSuccess, int errorCode, object userData)
    {
		// On failure the countdown stays disabled and any earlier items stay despawned only if
		// Reset ran; nothing is rebuilt.
		if (isSuccess) {
			// Enable timer check shop open timer
			startCheckRefreshTime = true;
			CreateShopItemsAndSetInfo ();
		}
	}
	/// <summary>
	/// Creates the shop item and set item's information.
	/// </summary>
	private void CreateShopItemsAndSetInfo ()
	{
		
		// Despawn shop item game object list
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SHOP_ITEM_OBJ_TAG, m_ShopItemObjList);
		// Both lists are emptied before the rebuild, so a repeated server reply does not stack a
		// second set of pages onto the first.
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SHOP_ITEM_LAYOUT_OBJ_TAG, m_ShopItemLayOutObjList);

		// Get travel shop info
		Player_Shop_Info.Shop_Type shopInfo =
				MonoBehaviourSingleton<DataManager>.Instance.GetPlayer_Shop_Infos () [ENUM.SHOP_STORE_TYPE.Travel];

		// If item exist
		if (shopInfo.item_list.Length > 0) {
			GameObject shopItemLayout = null;
            // With 6 items per group, 14 items make 3 pages (items 0-5, 6-11 and 12-13), and each
            // page is one layout object that the scroll snap pages through.
            for (int i = 0; i < shopInfo.item_list.Length; i++)
            {
                // Create item layout (each shopItems object contain 6 shopItem object)
                if (i % MAX_SHOP_ITEM_AMOUNT_IN_ONE_GROUP == 0)
                {
                    // The layout is spawned next to the template under the same parent, so the
                    // template itself is never filled and stays in place for the next spawn.
                    shopItemLayout = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SHOP_ITEM_LAYOUT_OBJ_TAG, shopItemLayoutObj, m_ShopItemLayOutObjList);
                    shopItemLayout.transform.SetParent(shopItemLayoutObj.transform.parent);
                    // Active item layout
                    shopItemLayout.SetActive(true);
                }

                // Create item
                GameObject itemObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SHOP_ITEM_OBJ_TAG, shopItemObj, m_ShopItemObjList);
                // This relies on i starting at 0, so a layout always exists before the first item
                // is parented; shopItemLayout is never null here.
                itemObj.transform.SetParent(shopItemLayout.transform);
                
                // Re-parenting can leave a scale inherited from the old parent, so the scale is
                // reset to one for pooled objects.
                itemObj.transform.localScale = Vector3.one;
                // Seti item's information (set to any button in the shopItem)
                itemObj.GetComponent<ShopItem_OneSlot>().SetInfo(shopInfo.item_list[i], false, i, ENUM.SHOP_STORE_TYPE.Travel);
				// active iten
				itemObj.SetActive (true);
			}//for
		}
	}
	/// <summary>
	/// Checks the get travel shop open status.
	/// </summary>
	private void CheckGetTravelShopOpenStatus (){
		
		// If doesn't startCheckRefreshTime
		if (
			startCheckRefreshTime == false ||
            MonoBehaviourSingleton<DataManager>.Instance.travelShopCloseTime == 0)
        {
			// A close time of 0 is treated as "no deadline": no countdown is shown and the panel
			// is never closed by time.
			return;
		}

		// Check if time out
		TimeLeftInfo timeLeftInfo = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft ((long)MonoBehaviourSingleton<DataManager>.Instance.travelShopCloseTime, true);

		// time is out
		if (timeLeftInfo.timeOut == true) {
			// The flag is cleared after leaving so that Update does not call ShowPreviousPanel
			// again on every later frame.
			MonoBehaviourSingleton<PanelManager>.Instance.ShowPreviousPanel();
			// Disable it for performance
			startCheckRefreshTime = false;
		} else {
			// set timer
			timeLeftText.text = timeLeftInfo.displayString;
		}

	}
}
