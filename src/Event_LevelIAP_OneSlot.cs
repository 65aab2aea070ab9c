/*
 * One level-reward card. SetInfo stores the entry key and builds the card: hidden reward item
 * slots, a title, and an image whose load callback applies the styling for the current status. The
 * status is read through levelIAPOneSlotData on each access, so local writes go into the cache
 * shared with Event_LevelIAP. The confirm button acts by status: it claims through the server,
 * flips the card to reveal the level-up state, or opens the stage panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using ElneRo;

public class Event_LevelIAP_OneSlot : MonoBehaviour, ElneRo.IReset {

    public Text titleText;
    public RawImage rawImage;

    public RawImage rewardMaskRawImage;
    public GameObject eventLevelIAPRewardObj;

    ENUM.EVENT_TYPE eventType;
    string eventId;

    private string key;

    // 確認按鈕obj
    public GameObject confirmBtnObj;
    public Text confirmBtnText;

    // 紅點obj
    public GameObject redPointObj;

    // 要更新的UI
    Event_LevelIAP eventLevelIAPScript;

    // 記錄item
    List<GameObject> m_eventLevelIAPOneSlotObjItemList = new List<GameObject>();
    readonly string EVENT_LEVEL_IAP_ITEM_OBJECT_TAG = "EVENT_LEVEL_IAP_ITEM_OBJECT_TAG";

    // 方便抓取活動資訊
    APIClass.Event_Get_Activity_Lv_List.List levelIAPOneSlotData
    {
        get
        {
            // Looks up the key on every access, so status writes here update the same entry that
            // CheckAllLvRewardReceived reads.
            return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Activity_Lv_List().list.GetData(key);
        }
    }


    // 按鈕種類
    enum BUTTON_RECEVIE_STATUS : int
    {
        /// <summary>
        /// These values are compared directly with the integer receiving_status from the cached
        /// list; RECEIVED (3) must match RECEIVED_STATUS in Event_LevelIAP.
        /// </summary>
        WAIT_FOR_RECEIVE = 1,   // 等領取
        SHOW_DETAIL = 2,        // 展示領到的獎勵
        RECEIVED = 3,           // 已領取
        GOTO_LEVEL_UP = 4,      // 前往升等
    }

    void Awake()
    {
        SetUILocalizationLabel();
        RegisterBtnsEvent();
    }


    void SetUILocalizationLabel()
    {
        Utility.GetComponent<Text>(eventLevelIAPRewardObj, "AlreadyReceive/Text").text = Localization.GetString("041000069");
    }

    void RegisterBtnsEvent()
    {
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
    }

    /// <summary>
    /// There is no case for RECEIVED, so clicks on a claimed card do nothing.
    /// </summary>
    public void OnClickFunction(GameObject clickedObj)
    {
        if(clickedObj == confirmBtnObj)
        {
            switch ((BUTTON_RECEVIE_STATUS)levelIAPOneSlotData.receiving_status)
            {
                case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                    MonoBehaviourSingleton<GameAPI>.Instance.Event_Activity_Lv_Receive(eventId, key, (isSuccess, errorCode, userData) =>
                    {
                        // The status is written as received before the obtain popup opens, so the
                        // CheckAllLvRewardReceived call in the popup's close callback already
                        // counts this entry.
                        if(isSuccess == true)
                        {
                            // 要記錄獎勵
                            CLASS.ItemInfo[] receiveItemInfoArray = new CLASS.ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Activity_Lv_Receive().receive_list.Length];

                            // 把狀態設為已領取
                            levelIAPOneSlotData.receiving_status = BUTTON_RECEVIE_STATUS.RECEIVED.GetHashCode();

                            // 存在獎勵資料
                            for (int i = 0, max = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Activity_Lv_Receive().receive_list.Length; i < max; ++i)
                            {
                                // Rewards shown come from the claim response cache, not from this
                                // entry's reward_list.
                                APIClass.Event_Activity_Lv_Receive.Receive_List rewardData = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Activity_Lv_Receive().receive_list[i];
                                receiveItemInfoArray[i] = new CLASS.ItemInfo(rewardData.reward_id, (ENUM.ItemOneSlotType)rewardData.reward_type, rewardData.quantity, rewardData.reward_lv);
                            }

                            // 跳出下方獎勵框
                            MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain
                                (receiveItemInfoArray, true, () =>
                                {
                                    // 有任一都還沒領取，都刷新活動按鈕紅點(同活動id只有一個紅點)
                                    if (eventLevelIAPScript.CheckAllLvRewardReceived() == false)
                                    {
                                        // This runs only while some entry is still unclaimed; when
                                        // all are received, the tab is reset instead and this card
                                        // is not restyled.
                                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main)
                                            .RefreshTabRedPoint(eventType,eventId);

                                        // 刷新slot活動紅點
                                        RefreshUIActiveAndColorByStatus();
                                    }
                                });
                        }
                    });


                    break;

                case BUTTON_RECEVIE_STATUS.SHOW_DETAIL:
                    // 翻轉
                    RotateAnimation();
                    break;

                case BUTTON_RECEVIE_STATUS.GOTO_LEVEL_UP:

                    // 傳送門到主畫面
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(
                            ENUM.GamePanelType.Stage, 0f);

                    break;
            }
        }
    }

    /// <summary>
    /// Clearing the texture and zeroing the alpha keeps a reused card from showing its previous
    /// image until the new one loads and the callback restores alpha 1.
    /// </summary>
    public void Reset()
    {
        // 刪除oneslot
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_LEVEL_IAP_ITEM_OBJECT_TAG, m_eventLevelIAPOneSlotObjItemList);

        // 清除圖片
        rawImage.texture = null;

        // rawImage透明
        Utility.SetAlpha(rawImage.transform, 0);
    }

    public void SetInfo(ENUM.EVENT_TYPE _eventType ,string _eventId ,string _key,Event_LevelIAP _eventLevelIAPScript)
    {
        eventType = _eventType;
        eventId = _eventId;
        key = _key;

        eventLevelIAPScript = _eventLevelIAPScript;

        RefreshUI();
    }

    /// <summary>
    /// Reward items are spawned on every call, so this is meant to run once per SetInfo, after
    /// Reset has emptied the list.
    /// </summary>
    void RefreshUI()
    {
        // 等級需求、icon，不需因狀態不同改變

        CreateRewardItemAndSetInfo();

        titleText.text = string.Format(Localization.GetString("041000072"), levelIAPOneSlotData.lv);

        // 載入圖片完畢再顯示
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(levelIAPOneSlotData.img, rawImage, false, () =>
        {
            // Status styling waits for the image load, so the button, items and masks keep their
            // previous state until then.
            Utility.SetAlpha(rawImage.transform, 1);

            // 狀態
            RefreshUIActiveAndColorByStatus();
        });

    }

    void RefreshUIActiveAndColorByStatus()
    {
        // Gray is used only for received entries; every other status is white.
        Color colorSetting = (levelIAPOneSlotData.receiving_status == BUTTON_RECEVIE_STATUS.RECEIVED.GetHashCode()) ? Color.gray : Color.white;

        // 獎勵紅點，沒有獨立的obj，所以一個slot有一個
        confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(
            levelIAPOneSlotData.receiving_status == BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE.GetHashCode());


        // Outside this switch, the reward flip mask is shown only for WAIT_FOR_RECEIVE and
        // GOTO_LEVEL_UP, and the item slots are hidden only in SHOW_DETAIL. After the flip from
        // SHOW_DETAIL to GOTO_LEVEL_UP, the items appear and the mask shows.
        switch ((BUTTON_RECEVIE_STATUS)levelIAPOneSlotData.receiving_status)
        {
            //1: 等領取
            case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                // 換底圖&文
                Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_ONE);
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000026");
                break;

            //2: 已達成
            case BUTTON_RECEVIE_STATUS.SHOW_DETAIL:
                // 換底圖&文
                Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_GREEN_TYPE_ONE);
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("041000075");
                break;

            //3: 已領取
            case BUTTON_RECEVIE_STATUS.RECEIVED:
                // 換底圖&文
                Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_ONE);
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000042");
                break;

            //4: 前往升等
            case BUTTON_RECEVIE_STATUS.GOTO_LEVEL_UP:
                Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_YELLOW_TYPE_ONE);
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("041000083");
                
                break;
        }


        foreach (GameObject itemObj in m_eventLevelIAPOneSlotObjItemList)
        {
            // 已達成時看不到
            itemObj.SetActive(levelIAPOneSlotData.receiving_status != BUTTON_RECEVIE_STATUS.SHOW_DETAIL.GetHashCode());


            // 已領取遮罩
            itemObj.transform.Find("AlreadyReceive").gameObject.SetActive(
                                levelIAPOneSlotData.receiving_status == BUTTON_RECEVIE_STATUS.RECEIVED.GetHashCode());

            // 資料是灰
            Utility.SetColor(itemObj.transform, colorSetting, new List<string>() { "AlreadyReceive", "BackgroundMask" });

            // 已領取就不能打開詳細資料
            Utility.GetComponent<Image>(itemObj, "Frame_Image").raycastTarget =
                                levelIAPOneSlotData.receiving_status != BUTTON_RECEVIE_STATUS.RECEIVED.GetHashCode();
        }

        // 圖片是灰
        rawImage.color = colorSetting;


        // 翻轉遮罩
        rewardMaskRawImage.gameObject.SetActive(levelIAPOneSlotData.receiving_status == BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE.GetHashCode() || levelIAPOneSlotData.receiving_status == BUTTON_RECEVIE_STATUS.GOTO_LEVEL_UP.GetHashCode());


        // 按鈕顏色
        Utility.SetColor(confirmBtnObj.transform, colorSetting);
    }

    /// <summary>
    /// Items are spawned inactive; RefreshUIActiveAndColorByStatus decides their visibility once
    /// the image has loaded.
    /// </summary>
    void CreateRewardItemAndSetInfo()
    {
        // 生成獎勵道具們
        foreach (APIClass.Event_Get_Activity_Lv_List.List.Reward_List rewardData in levelIAPOneSlotData.reward_list)
        {
            GameObject itemOneSlotObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_LEVEL_IAP_ITEM_OBJECT_TAG,
                eventLevelIAPRewardObj, m_eventLevelIAPOneSlotObjItemList);

            // Passing true lets GetComponentInChildren find the component even on an inactive
            // child.
            Item_OneSlot2 item = itemOneSlotObj.GetComponentInChildren<Item_OneSlot2>(true);
            
            // 如果是道具
            if (rewardData.reward_type == ENUM.ItemOneSlotType.Item.GetHashCode())
			{
				// 如果是消耗品要判斷lv
				if (MonoBehaviourSingleton<DataManager>.Instance.GetItemType(rewardData.reward_id) == ENUM.ItemType.ConsumptionItem.GetHashCode() ||
		             MonoBehaviourSingleton<DataManager>.Instance.GetItemType(rewardData.reward_id) == ENUM.ItemType.ConsumptionItem2.GetHashCode())
				{
					// Consumable items of either type pass reward_lv to SetInfo; other items use
					// the overload without a level.
					item.SetInfo(rewardData.reward_id, rewardData.quantity, rewardData.reward_lv, (ENUM.ItemOneSlotType)rewardData.reward_type).EnableLongPressShowItemDetail().DisableSetAlphaInAwake();
				}
				// 不需判斷
				else
				{
					item.SetInfo(rewardData.reward_id, rewardData.quantity, (ENUM.ItemOneSlotType)rewardData.reward_type).EnableLongPressShowItemDetail().DisableSetAlphaInAwake();
				}
				
            }
            // 不是就不用
            else
            {
                // Non-item rewards do not get the long-press detail view.
                item.SetInfo(rewardData.reward_id, rewardData.quantity, (ENUM.ItemOneSlotType)rewardData.reward_type).DisableSetAlphaInAwake();
            }
            

            itemOneSlotObj.SetActive(false);
        }
    }

    /// <summary>
    /// A one-second flip in two half-second tweens. At the midpoint the card is edge-on at 90
    /// degrees, and the callback switches the local status to GOTO_LEVEL_UP and restyles the card
    /// so the content change is hidden. This path makes no server call.
    /// </summary>
    void RotateAnimation()
    {
        // 翻牌時間
        float rotateTime = 1;

        // 翻牌效果
        Sequence _sequence = DOTween.Sequence();

        _sequence.Append(transform.DORotate(new Vector3(0f, 90f, 0f), rotateTime / 2, RotateMode.Fast).SetEase(Ease.InExpo))
            .AppendCallback(() =>
            {
                // 翻到中間了換狀態
                levelIAPOneSlotData.receiving_status = BUTTON_RECEVIE_STATUS.GOTO_LEVEL_UP.GetHashCode();

                RefreshUIActiveAndColorByStatus();
            })
            .Append(transform.DORotate(new Vector3(0f, 0f, 0f), rotateTime / 2, RotateMode.Fast).SetEase(Ease.OutExpo));

    }
}
