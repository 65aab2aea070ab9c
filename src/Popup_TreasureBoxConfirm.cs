/*
 * Shows a confirmation popup for one treasure box and lets the player claim it. SetInfo takes the
 * box key, sprite name and the two slot scripts, looks up the box type and open state from
 * DataManager, and then SetUI rebuilds the popup from those fields. The open state controls the
 * conditions text, the confirm button's sprite and label, the box image, and whether each reward
 * is marked as received. Rewards are spawned from the pool into rows of five, and those rows feed
 * a ScrollSnap whose page changes toggle the arrows. Confirm on an openable box sends an accept
 * request and then refreshes the matching slot; in any other state confirm closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using System.Collections.Generic;
using UnityEngine.UI.Extensions;

public class Popup_TreasureBoxConfirm : GamePanel
{
    public Text titleText;
    public Text conditionsText;
    public GameObject confirmBtnObj;
    public GameObject leftArrowObj;
    public GameObject rightArrowObj;
    public GameObject itemObj;
    public GameObject itemLayoutObj;
    public GameObject closeBtnObj;
    public Image treasureBoxImage;
    public Image moneyImage;
    public ScrollSnap itemSnap;

    private ENUM.BoxOpenType boxOpenType;
    private ENUM.TreasureBoxType boxType;
    private string boxKey;
    private string boxSpriteName;
    private AreaBox_OneSlot areaBoxOneSlotScript;
    private StarBox_OneSlot starBoxOneSlotScript;
    /// <summary>
    /// Each layout row holds at most this many rewards, and CreateAttachmentItems starts a new row
    /// whenever the index is a multiple of it. For example, 12 drops make rows of 5, 5 and 2.
    /// </summary>
    private readonly int MAX_ITEM_AMOUNT_IN_ONE_GROUP = 5;
    private readonly string ITEM_LAYOUT_OBJ_TAG = "TreasureBoxConfirm_ITEM_LAYOUT_OBJ_TAGTAG";
    private readonly string ITEM_OBJ_TAG = "TreasureBoxConfirm_ITEM_OBJ_TAG";
    /// <summary>
    /// These lists hold the pooled rows and items spawned for the current box. DespawnList hands
    /// them back before the next build and again in OnOut.
    /// </summary>
    private List<GameObject> m_ItemLayoutObjList = new List<GameObject>();
    private List<GameObject> m_ItemObjList = new List<GameObject>();

    private void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("016000019");
        // itemObj is the object passed to the pool as the template for every reward item, so its
        // label is set here once in Awake.
        Utility.GetComponent<Text>(itemObj, "AlreadyReceive/Text").text = Localization.GetString("005000042");
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        // ScrollSnap reports the new page index, and OnPageChange uses it to show or hide the
        // arrows.
        itemSnap.onPageChange += OnPageChange;
    }

    /// <summary>
    /// One handler serves both buttons and tells them apart by comparing the clicked object.
    /// </summary>
    public void OnClickFunction(GameObject obj)
    {
        if (obj == confirmBtnObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            if (boxOpenType == ENUM.BoxOpenType.CanOpen)
            {
                // The callback refreshes only the slot script that matches boxType, so the other
                // script passed to SetInfo is never read on this path. The popup is not closed
                // here.
                GameManager.Instance.Player_Accept_Stage_Treasure(boxKey, boxType, delegate ()
                {
                    if (boxType == ENUM.TreasureBoxType.Area)
                    {
                        areaBoxOneSlotScript.RefreshAreaBoxUI();
                    }
                    else
                    {
                        starBoxOneSlotScript.RefreshStarBoxUI();
                    }
                });
            }
            else
            {
                PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.TreasureBoxConfirm);
            }
        }
        else if (obj == closeBtnObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.TreasureBoxConfirm);
        }
    }

    private void OnPageChange(int page)
    {
        // The left arrow hides on page 0 and the right arrow hides on the last page. With MaxPage
        // 3, page 2 hides the right arrow; with a single page, both arrows hide.
        leftArrowObj.SetActive(page != 0);
        rightArrowObj.SetActive(page != (itemSnap.MaxPage -1 ));
    }

    /// <summary>
    /// Returns every pooled reward and row, so the next box's rewards do not pile on top of the
    /// previous box's rewards.
    /// </summary>
    private void Reset()
    {
        PoolManager.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
        PoolManager.Instance.DespawnList(ITEM_LAYOUT_OBJ_TAG, m_ItemLayoutObjList);
    }

    protected override void OnOut()
    {
        PoolManager.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
        PoolManager.Instance.DespawnList(ITEM_LAYOUT_OBJ_TAG, m_ItemLayoutObjList);
        // Besides returning the pooled objects, this drops the box sprite reference when the panel
        // goes out.
        treasureBoxImage.sprite = null;
    }

    /// <summary>
    /// Reads box key from index 0, sprite name from 2 and the area and star slot scripts from 3 and
    /// 4. Type and open state must be set before SetUI, because every builder step reads them.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        boxKey = (string)_data[0];
        boxSpriteName = (string)_data[2];
        areaBoxOneSlotScript = (AreaBox_OneSlot)_data[3];
        starBoxOneSlotScript = (StarBox_OneSlot)_data[4];
        boxType = DataManager.Instance.GetTreasureBoxType(boxKey);
        boxOpenType = DataManager.Instance.GetBoxOpenType(boxKey);
        SetUI();
    }

    private void SetUI()
    {
        // Reset has to run before CreateAttachmentItems spawns new objects; otherwise the spawn
        // lists would mix old and new rewards.
        Reset();
        SetConditionsText();
        SetConfirmButtonSpriteAndText();
        SetBoxSprite();
        CreateAttachmentItems();
    }

    private void SetBoxSprite()
    {
        // Every state loads boxSpriteName unchanged except CanOpen, which may rename it.
        // CanNotOpen hides the image but still assigns the sprite.
        string openedBoxSprite = boxSpriteName;
        // The money image starts hidden, so only an openable chest sprite turns it on.
        moneyImage.gameObject.SetActive(false);
        switch (boxOpenType)
        {
            case ENUM.BoxOpenType.CanNotOpen:
                treasureBoxImage.gameObject.SetActive(false);
                break;
            case ENUM.BoxOpenType.CanOpen:
                treasureBoxImage.gameObject.SetActive(true);
                // Only the first matching rule applies. For example, a name containing "_off"
                // loads the same name with "_on", and a name containing "treasurechest1" loads the
                // "treasurechest2" name and shows money.
                if (boxSpriteName.Contains("_off"))
                {
                    openedBoxSprite = boxSpriteName.Replace("_off", "_on");
                }
                else if (boxSpriteName.Contains("treasurechest1"))
                {
                    openedBoxSprite = boxSpriteName.Replace("treasurechest1", "treasurechest2");
                    moneyImage.gameObject.SetActive(true);
                }
                else if (boxSpriteName.Contains("treasurechest2"))
                {
                    moneyImage.gameObject.SetActive(true);
                }
                break;
            case ENUM.BoxOpenType.Opened:
                treasureBoxImage.gameObject.SetActive(true);
                break;
        }
        treasureBoxImage.sprite = SpriteManager.Instance.LoadSprite(openedBoxSprite);
    }

    private void CreateAttachmentItems()
    {
        GameObject layout = null;
        // The drop id comes from the area box table or the star box table, depending on boxType.
        // That id then selects the drop list in the daily master data.
        string dropID = (boxType == ENUM.TreasureBoxType.Area ? GameAPI.Instance.GetMaster_Data_Month().area_box_data.GetData(boxKey).drop_id : GameAPI.Instance.GetMaster_Data_Month().star_box_data.GetData(boxKey).drop_id);
        APIClass.Master_Data_Daily.Drop_List[] dropList = GameAPI.Instance.GetMaster_Data_Daily().stage_drop_data.GetData(dropID).drop_list;
        for (int i = 0; i < dropList.Length; i++)
        {
            var attachment = dropList[i];
            // A new row is spawned at indexes 0, 5, 10 and so on. Because i == 0 always spawns
            // one, an item is never parented to a null layout. Rows become siblings of the
            // itemLayoutObj template under its parent.
            if (i % MAX_ITEM_AMOUNT_IN_ONE_GROUP == 0)
            {
                layout = PoolManager.Instance.SpawnInList(ITEM_LAYOUT_OBJ_TAG, itemLayoutObj, m_ItemLayoutObjList);
                layout.transform.SetParent(itemLayoutObj.transform.parent);
                layout.SetActive(true);
            }
            var item = PoolManager.Instance.SpawnInList(ITEM_OBJ_TAG, itemObj, m_ItemObjList);
            item.transform.SetParent(layout.transform);
            item.transform.localScale = new Vector3(0.74f, 0.74f, 1);
            // A drop whose id is in item_data is shown as an Item with long-press details.
            // Otherwise the drop's own type value is cast to ItemOneSlotType.
            if (GameAPI.Instance.GetMaster_Data_Daily().item_data.ContainsKey(attachment.item_id))
            {
                item.GetComponent<Item_OneSlot2>().SetInfo(attachment.item_id, attachment.count, ENUM.ItemOneSlotType.Item, null).EnableLongPressShowItemDetail();
            }
            else
            {
                item.GetComponent<Item_OneSlot2>().SetInfo(attachment.item_id, attachment.count, (ENUM.ItemOneSlotType)(int)attachment.type, null);
            }
            // Each reward shows the received mark only when the box is already Opened.
            item.transform.Find("AlreadyReceive").gameObject.SetActive((boxOpenType == ENUM.BoxOpenType.Opened));
            item.SetActive(true);
        }
    }

    private void SetConfirmButtonSpriteAndText()
    {
        // CanOpen gets the red button; CanNotOpen and Opened both get the blue button, each with
        // its own label.
        switch (boxOpenType)
        {
            case ENUM.BoxOpenType.CanNotOpen:
                Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_BLUE_TYPE_ONE);
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000037");
                break;
            case ENUM.BoxOpenType.CanOpen:
                Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_ONE);
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000026");
                break;
            case ENUM.BoxOpenType.Opened:
                Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_BLUE_TYPE_ONE);
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("010000059");
                break;
        }
    }

    private void SetConditionsText()
    {
        // Only a box that cannot be opened shows a condition. Area boxes name the required stage,
        // with its subtitle and name padded by spaces, and star boxes show star_cost.
        if (boxOpenType == ENUM.BoxOpenType.CanNotOpen)
        {
            string stringInfo = string.Empty;
            conditionsText.gameObject.SetActive(true);
            if (boxType == ENUM.TreasureBoxType.Area)
            {
                string stageID = GameAPI.Instance.GetMaster_Data_Month().area_box_data.GetData(boxKey).conditions;
                stringInfo = string.Format(Localization.GetString("010000057"), (" " + DataManager.Instance.GetStageSubTitle(stageID) + " " + DataManager.Instance.GetStageName(stageID) + " "));
            }
            else
            {
                stringInfo = string.Format(Localization.GetString("010000058"), GameAPI.Instance.GetMaster_Data_Month().star_box_data.GetData(boxKey).star_cost);
            }
            conditionsText.text = stringInfo;
        }
        else
        {
            conditionsText.gameObject.SetActive(false);
        }
    }
}
