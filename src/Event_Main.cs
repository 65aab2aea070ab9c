/*
 * Runs the event panel. It fetches the activity list from the server, turns each event id in it
 * into a pooled tab, and shows one board per event type, picked from eventObjArray by the type
 * number. A tab's name carries its type and id as "type_id", and every click, red-point check and
 * lookup parses that name back. Clicking a tab sends that type's own data request, and only a
 * successful reply lets the queued postCompleteAction close the old board, open and initialise the
 * new one, and mark the tab selected. Reset clears tabs and boards, and In and ResetTabs both call
 * it before rebuilding tabs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ElneRo;

/// <summary>
/// Boards get their data through IInitial and are cleared through IReset, so a board that
/// implements neither is only shown and hidden.
/// </summary>
public class Event_Main : GamePanel {
    public RawImage bg_RawImage;
    public GameObject tabObj;
    public ScrollRect tabsScrollRect;
    
    public GameObject[] eventObjArray;                                                                              // 用陣列把配置在場景上的活動物件也管理起來,當作註冊.設定時的依據之一
    
    /// <summary>
    /// The currently selected tab. It is null after Reset until the first reply arrives, which
    /// tells GetPostCompleteAction there is no old board to close.
    /// </summary>
    private GameObject nowTabObj;
    /// <summary>
    /// True while a tab's data request is pending, which blocks further clicks. Because Reset
    /// clears it, HandleCallBack drops a reply that arrives after the panel was reset.
    /// </summary>
    private bool waitingServerResponse;

    /// <summary>
    /// Holds the tabs spawned from the pool for the current list. Reset returns all of them, so the
    /// list is rebuilt from empty each time.
    /// </summary>
    private List<GameObject> m_tabObjList = new List<GameObject>();
    private readonly string TAB_OBJECT_TAG = "TAB_OBJECT_TAG";

    /// <summary>
    /// Keyed by event type number, so each key is an index into eventObjArray. A tab whose type has
    /// no entry throws on lookup in GetPostCompleteAction.
    /// </summary>
    private Dictionary<ENUM.EVENT_TYPE, GameObject> eventTypeMainBoardObjMapDic = new Dictionary<ENUM.EVENT_TYPE, GameObject>();    // 多型互動設計

    #region Tab Color
    private const string SELECTED_TAB_SPRITE_NAME = "common_tab_horizontal02";
    private const string UNSELECT_TAB_SPRITE_NAME = "common_tab_horizontal01";

    /// <summary>
    /// Hex RGBA strings passed to Utility.HexToColor.
    /// </summary>
    private const string SELECTED_TAB_TEXT_COLOR = "faf8d9ff";
    private const string UNSELECT_TAB_TEXT_COLOR = "d8ab93ff";
    #endregion

    /// <summary>
    /// While this public flag is true, OnClickFunction ignores every tab click.
    /// </summary>
    public bool turntableisPlaying = false;
    /// <summary>
    /// Event id to open instead of the first tab. SetInfo fills it and one tab build clears it, so
    /// it applies only once.
    /// </summary>
    private string forceStartEventId = string.Empty;
    /// <summary>
    /// Holds the board switch for the latest click. HandleCallBack runs it on success, and types
    /// without a request run it directly.
    /// </summary>
    private UnityAction postCompleteAction;

    /// <summary>
    /// The type-to-board map is built only here, so eventObjArray must be filled in the scene
    /// before the panel wakes.
    /// </summary>
    private void Awake(){
        InitialDictionary();
    }

    /// <summary>
    /// Returns the panel to a blank state: background hidden, no selection, tabs restyled as
    /// unselected and despawned. Every board is reset through IReset if it has one, then hidden.
    /// </summary>
    private void Reset(){
        Utility.SetAlpha(bg_RawImage.transform, 0f);
        bg_RawImage.texture = null;
        nowTabObj = null;
        waitingServerResponse = false;
        tabsScrollRect.verticalNormalizedPosition = 0f;

        // Tabs are restyled before going back to the pool so a reused tab does not keep the
        // selected look.
        foreach (var obj in m_tabObjList) {
            obj.GetComponent<Text>("Text").color = Utility.HexToColor(UNSELECT_TAB_TEXT_COLOR);
            obj.GetComponent<Image>("Image").sprite = SpriteManager.Instance.LoadSprite(UNSELECT_TAB_SPRITE_NAME);
        }

        PoolManager.Instance.DespawnList(TAB_OBJECT_TAG, m_tabObjList);

        // Hides every board, not just the open one, so In and ResetTabs start with none visible.
        foreach (var key in eventTypeMainBoardObjMapDic.Keys) {
            if (eventTypeMainBoardObjMapDic[key].GetComponent<IReset>() != null) {						// 代表有實作IReset
                eventTypeMainBoardObjMapDic[key].GetComponent<IReset>().Reset();
            }
            eventTypeMainBoardObjMapDic[key].SetActive(false);
        }
    }

    protected override void OnOut() {
        Reset();
    }

    /// <summary>
    /// The background stays transparent from Reset until the activity list comes back and Preload
    /// finishes. If the list request fails, no tabs are built and base.In is not called.
    /// </summary>
    public override void In() {
        Reset();

        AssetBundleManager.Instance.LoadBackground("gacha_bg", bg_RawImage);
        GameAPI.Instance.Event_Get_Activity_List((isSuccess, errorCode, userData) => {
            if (isSuccess) {
                CreateTabsAndChangeToFirstTab();
                AssetBundleManager.Instance.Preload(() => {
                    Utility.SetAlpha(bg_RawImage.transform, 1f);
                    base.In();
                });
            }
        });    
    }

    /// <summary>
    /// Only stores the id; it takes effect on the next CreateTabsAndChangeToFirstTab.
    /// </summary>
    public override void SetInfo(params object[] _data) {
        forceStartEventId = Utility.LoadString(_data[0]);
    }

    public void OnClickFunction(GameObject clickedObj) {                                                // 訊息查表
        // Ignores a click on the tab already open, a click while an earlier request is still
        // pending, and any click while the turntable plays.
        if (nowTabObj == clickedObj || waitingServerResponse || turntableisPlaying) {
            return;
        }

        string clickedEventId = GetTabEventId(clickedObj);
        // The switch closure is built now, before the request, so it captures which tab and board
        // were open at click time.
        postCompleteAction = GetPostCompleteAction(clickedObj);
        // Set before the request goes out, so a second click cannot start another request before
        // this one returns.
        waitingServerResponse = true;
        AudioManager.Instance.PlayEffect("sys_ui_bo");

        // Each event type has its own list request, and they all share HandleCallBack to run
        // postCompleteAction.
        switch (GetTabEventType(clickedObj)) {
            case ENUM.EVENT_TYPE.ItemExchange:
                GameAPI.Instance.Event_Get_Exchange_List(clickedEventId, HandleCallBack);				// 在callback中跑actionCallback
                break;
            case ENUM.EVENT_TYPE.TimeLimitLogin:
                GameAPI.Instance.Event_Get_Dau_Reward_List(clickedEventId, HandleCallBack);
                break;
            case ENUM.EVENT_TYPE.FirstPurchase:
                GameAPI.Instance.Event_First_Reward_List(clickedEventId, HandleCallBack);
                break;
            case ENUM.EVENT_TYPE.TimeLimitShop:
                GameAPI.Instance.Event_Get_Shop_Sale_List(clickedEventId, HandleCallBack);
                break;
            case ENUM.EVENT_TYPE.AccumulationConsumption:
                GameAPI.Instance.Event_Get_Grand_Total_Comsume_Reward_List(clickedEventId, HandleCallBack);
                break;
            case ENUM.EVENT_TYPE.OneTimesPurchase:
                GameAPI.Instance.Event_Get_Cost_Reward_List(clickedEventId, HandleCallBack);
                break;
            case ENUM.EVENT_TYPE.AccumulationPurchase:
                GameAPI.Instance.Event_Get_Grand_Total_Cost_Reward_List(clickedEventId, HandleCallBack);
                break;
            case ENUM.EVENT_TYPE.Turntable:
                GameAPI.Instance.Event_Get_Turntable_Data(clickedEventId, HandleCallBack);
                break;
            case ENUM.EVENT_TYPE.ReceiveAP:
                GameAPI.Instance.Event_Get_Ap_List(clickedEventId, HandleCallBack);
                break;
            case ENUM.EVENT_TYPE.ContinuousPurchase:
                GameAPI.Instance.Event_Get_Continuous_Trade_List(clickedEventId, HandleCallBack);
                break;
			case ENUM.EVENT_TYPE.LevelIAP:
                GameAPI.Instance.Event_Get_Activity_Lv_List(clickedEventId, HandleCallBack);
                break;
			case ENUM.EVENT_TYPE.GrowFunds:
                GameAPI.Instance.Event_Get_Activity_Vip_Lv_List(clickedEventId, HandleCallBack);
                break;
            // Types without a request here switch boards at once, with no server round trip.
            default:
                waitingServerResponse = false;
                postCompleteAction();
                break;
        }
    }

    /// <summary>
    /// Runs the pending board switch only when the reply succeeded and Reset has not cancelled the
    /// wait. The flag is cleared either way, so a failed request does not lock the tabs.
    /// </summary>
    private void HandleCallBack(bool isSuccess, int errorCode, object userData) {
        if (isSuccess && waitingServerResponse) {
            postCompleteAction();
        }

        waitingServerResponse = false;
    }

    /// <summary>
    /// Builds the closure that swaps boards. The old tab's type and board and the new board are
    /// looked up now, but the swap itself runs later.
    /// </summary>
    private UnityAction GetPostCompleteAction(GameObject clickedTabObj) {
        GameObject showUpMainBoard = eventTypeMainBoardObjMapDic[GetTabEventType(clickedTabObj)];
        int nowTabEventType = -1;
        GameObject closingMainBoard = null;
        if (nowTabObj != null) {
            // The old type is parsed from the tab name (for example "8_1203" gives 8) and used as
            // the map key.
            nowTabEventType = Utility.LoadInt((nowTabObj.name.Split('_'))[0]);
            closingMainBoard = eventTypeMainBoardObjMapDic[(ENUM.EVENT_TYPE)nowTabEventType];
        }

        UnityAction setUpNextFunction = () => {
            // A value of -1 means nothing was open, so there is no board to reset and no tab to
            // restyle.
            if (nowTabEventType != -1) {
                if (closingMainBoard.GetComponent<IReset>() != null) {
                    closingMainBoard.GetComponent<IReset>().Reset();                                    // controller透過interface 好好告訴每個實作interface的物件都要reset
                }
                nowTabObj.GetComponent<Text>("Text").color = Utility.HexToColor(UNSELECT_TAB_TEXT_COLOR);
                nowTabObj.GetComponent<Image>("Image").sprite = SpriteManager.Instance.LoadSprite(UNSELECT_TAB_SPRITE_NAME);
                closingMainBoard.SetActive(false);
            }
            
            showUpMainBoard.SetActive(true);                                                            // controller 將看板打開
            // Only boards implementing IInitial get the red point refresh and receive the clicked
            // tab's type and id in Initial.
            if (showUpMainBoard.GetComponent<IInitial>() != null) {										// controller 初始化 BoardView並拿封包餵饗他
                RefreshTabRedPoint(GetTabEventType(clickedTabObj), GetTabEventId(clickedTabObj));
                showUpMainBoard.GetComponent<IInitial>().Initial(GetTabEventType(clickedTabObj), GetTabEventId(clickedTabObj));
            }

            clickedTabObj.GetComponent<Text>("Text").color = Utility.HexToColor(SELECTED_TAB_TEXT_COLOR);
            clickedTabObj.GetComponent<Image>("Image").sprite = SpriteManager.Instance.LoadSprite(SELECTED_TAB_SPRITE_NAME);
            // Recorded last so the next click's GetPostCompleteAction sees this tab as the one to
            // close.
            nowTabObj = clickedTabObj;
        };

        return setUpNextFunction;
    }

    /// <summary>
    /// Uses the data cached by the last request of this type to decide whether the event still has
    /// anything to claim. It then shows or hides the tab's red point and writes the result into the
    /// cached spot list. It does nothing if no tab has this id.
    /// </summary>
    public void RefreshTabRedPoint(ENUM.EVENT_TYPE eventType, string eventId) {
        GameObject targetTab = GetTargetTabByEventId(eventId);
        if (targetTab == null) {
            return;
        }

        // Starts as "no red point", and each case below clears it once it finds one claimable
        // entry. TimeLimitShop, Turntable and unlisted types keep it true, so they never show one
        // here.
        bool shouldNotShowRedPoint = true;
        switch (eventType) {
            case ENUM.EVENT_TYPE.ItemExchange:
                foreach (var rewardDataKey in GameAPI.Instance.GetEvent_Get_Exchange_List().exchange_activity_data.activity_reward_list.data_Dict.Keys) {
                    var reward = GameAPI.Instance.GetEvent_Get_Exchange_List().exchange_activity_data.activity_reward_list.GetData(rewardDataKey);
                    // Skips rewards with no exchanges left; for example, limited_count 3 and
                    // buy_count 3 give 0.
                    if (reward.limited_count - reward.buy_count < 1) continue;

                    bool hasEnoughCurrency = true;
                    // Every cost in original_reward_list must be covered, and the first one the
                    // player cannot meet rules out the reward.
                    foreach (var oneOfReward in reward.original_reward_list) {
                        int hasAmount = 0;
                        switch (oneOfReward.reward.reward_type) {
                            case (int)ENUM.RewardType.currency:
                                if ((ENUM.Currency)Utility.LoadInt(oneOfReward.reward.reward_id) == ENUM.Currency.quartz) {
                                    hasAmount = DataManager.Instance.GetPlayerTotalQuartz();
                                } else {
                                    // Currencies other than quartz are read from the user_data
                                    // member named after the currency enum value.
                                    hasAmount = Utility.GetValue<int>(GameAPI.Instance.GetPlayer_Me().user_data, ((ENUM.Currency)Utility.LoadInt(oneOfReward.reward.reward_id)).ToString());
                                }
                                break;
                            case (int)ENUM.RewardType.item:
                                hasAmount = DataManager.Instance.GetPlayerItem(oneOfReward.reward.reward_id);
                                break;
                            // Other reward types leave hasAmount at 0, so any positive quantity
                            // counts as not enough.
                            default:
                                break;
                        }
                        if (hasAmount < oneOfReward.reward.quantity) {
                            hasEnoughCurrency = false;
                            break;
                        }
                    }

                    // One affordable reward is enough to show the red point.
                    if (hasEnoughCurrency) {
                        shouldNotShowRedPoint = false;
                        break;
                    }
                }
                break;
            case ENUM.EVENT_TYPE.TimeLimitLogin:
                foreach (var rewardDataKey in GameAPI.Instance.GetEvent_Get_Dau_Reward_List().dau_activity_data.activity_reward_list.data_Dict.Keys) {
                    if (GameAPI.Instance.GetEvent_Get_Dau_Reward_List().dau_activity_data.activity_reward_list.GetData(rewardDataKey).receiving_status == (int)ENUM.EventTimeLimitLoginRewardStatus.CAN_RECEIVE) {
                        shouldNotShowRedPoint = false;
                        break;
                    }
                }
                break;
            case ENUM.EVENT_TYPE.FirstPurchase:
                foreach (var rewardDataKey in GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.data_Dict.Keys) {
                    if (GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(rewardDataKey).receiving_status == (int)ENUM.EventFirstPurchaseRewardStatus.CAN_RECEIVE) {
                        shouldNotShowRedPoint = false;
                        break;
                    }
                }
                break;
            case ENUM.EVENT_TYPE.TimeLimitShop:
                break;
            case ENUM.EVENT_TYPE.AccumulationConsumption:
                foreach (var rewardDataKey in GameAPI.Instance.GetEvent_Get_Grand_Total_Comsume_Reward_List().grand_total_comsume_activity_data.activity_reward_list.data_Dict.Keys) {
                    if (GameAPI.Instance.GetEvent_Get_Grand_Total_Comsume_Reward_List().grand_total_comsume_activity_data.activity_reward_list.GetData(rewardDataKey).receiving_status == (int)ENUM.EventAccumulationConsumptionRewardStatus.CAN_RECEIVE) {
                        shouldNotShowRedPoint = false;
                        break;
                    }
                }
                break;
            case ENUM.EVENT_TYPE.OneTimesPurchase:
                foreach (var rewardDataKey in GameAPI.Instance.GetEvent_Get_Cost_Reward_List().single_cost_activity_data.activity_reward_list.data_Dict.Keys) {
                    if (GameAPI.Instance.GetEvent_Get_Cost_Reward_List().single_cost_activity_data.activity_reward_list.GetData(rewardDataKey).receiving_status == (int)ENUM.EventOneTimesPurchaseRewardStatus.CAN_RECEIVE) {
                        shouldNotShowRedPoint = false;
                        break;
                    }
                }
                break;
            case ENUM.EVENT_TYPE.AccumulationPurchase:
                foreach (var rewardDataKey in GameAPI.Instance.GetEvent_Get_Grand_Total_Cost_Reward_List().grand_total_cost_activity_data.activity_reward_list.data_Dict.Keys) {
                    if (GameAPI.Instance.GetEvent_Get_Grand_Total_Cost_Reward_List().grand_total_cost_activity_data.activity_reward_list.GetData(rewardDataKey).receiving_status == (int)ENUM.EventAccumulationPurchaseRewardStatus.CAN_RECEIVE) {
                        shouldNotShowRedPoint = false;
                        break;
                    }
                }
                break;
            case ENUM.EVENT_TYPE.Turntable:
                break;
            case ENUM.EVENT_TYPE.ReceiveAP:
                foreach (var rewardDataKey in GameAPI.Instance.GetEvent_Get_Ap_List().reward_list.data_Dict.Keys) {
                    if (GameAPI.Instance.GetEvent_Get_Ap_List().reward_list.GetData(rewardDataKey).status == (int)ENUM.EventReceiveApRewardStatus.CAN_RECEIVE) {
                        shouldNotShowRedPoint = false;
                        break;
                    }
                }
                break;
            case ENUM.EVENT_TYPE.ContinuousPurchase:
                foreach (var buyItemDataKey in GameAPI.Instance.GetEvent_Get_Continuous_Trade_List().list.data_Dict.Keys) {
                    // The break below leaves only the inner loop. The outer loop keeps scanning,
                    // but the flag stays false once cleared.
                    foreach (var rewardDataKey in GameAPI.Instance.GetEvent_Get_Continuous_Trade_List().list.GetData(buyItemDataKey).day.data_Dict.Keys) {
                        if (GameAPI.Instance.GetEvent_Get_Continuous_Trade_List().list.GetData(buyItemDataKey).day.GetData(rewardDataKey).receiving_status == (int)ENUM.EventContinuousPurchaseRewardStatus.CAN_RECEIVE) {
                            shouldNotShowRedPoint = false;
                            break;
                        }
                    }
                }
                break;
            case ENUM.EVENT_TYPE.LevelIAP:
                foreach (var rewardDataKey in GameAPI.Instance.GetEvent_Get_Activity_Lv_List().list.data_Dict.Keys) {
                    if (GameAPI.Instance.GetEvent_Get_Activity_Lv_List().list.GetData(rewardDataKey).receiving_status == (int)ENUM.EventLevelIAPRewardStatus.CAN_RECEIVE) {
                        shouldNotShowRedPoint = false;
                        break;
                    }
                }
                break;
			case ENUM.EVENT_TYPE.GrowFunds:
                foreach (var rewardDataKey in GameAPI.Instance.GetEvent_Get_Activity_Vip_Lv_List().list.data_Dict.Keys) {
                    if (GameAPI.Instance.GetEvent_Get_Activity_Vip_Lv_List().list.GetData(rewardDataKey).receiving_status == (int)ENUM.EventGrowFundsRewardStatus.CAN_RECEIVE) {
                        shouldNotShowRedPoint = false;
                        break;
                    }
                }
                break;
            default:
                break;
        }

        // Events missing from the server spot list keep their red point unchanged.
        if (GameAPI.Instance.GetSystem_Spot_List().spot_list.activity.ContainsKey(eventId)) {
            if (shouldNotShowRedPoint && GameAPI.Instance.GetSystem_Spot_List().spot_list.activity[eventId]) {                                      // 若已經沒有分頁下須紅點,且当前結果仍然拿到紅點,代表server數據還沒接上,要打消紅點
                GameAPI.Instance.System_Spot_Set(new[] { eventId }, null);                                                                    // 令 spotlist 的field跟local值同步,不用額外記錄當前數據到database上
            }
            // Example: the spot list says true but nothing is claimable. The server is told
            // through System_Spot_Set, the red point hides, and the local entry becomes false.
            targetTab.transform.Find("RedPoint_Image").gameObject.SetActive(!shouldNotShowRedPoint);
            GameAPI.Instance.GetSystem_Spot_List().spot_list.activity[eventId] = !shouldNotShowRedPoint;
        }
    }

    /// <summary>
    /// Only copies the cached server spot flags onto the tabs, without checking event data. Tabs
    /// whose id is absent keep their current red point.
    /// </summary>
    private void RefreshAllTabsRedPoint() {
        if (GameAPI.Instance.GetSystem_Spot_List() != null && GameAPI.Instance.GetSystem_Spot_List().spot_list != null) {
            foreach (var tabObj in m_tabObjList) {
                string tabEvnetId = GetTabEventId(tabObj);
                if (GameAPI.Instance.GetSystem_Spot_List().spot_list.activity.ContainsKey(tabEvnetId)) {
                    tabObj.transform.Find("RedPoint_Image").gameObject.SetActive(GameAPI.Instance.GetSystem_Spot_List().spot_list.activity[tabEvnetId]);
                }
            }
        }
    }

    /// <summary>
    /// Tab names are "type_id", so after splitting on '_', part 1 is the event id and part 0 is the
    /// type number.
    /// </summary>
    private string GetTabEventId(GameObject clickedTabObj) {
        return Utility.LoadString((clickedTabObj.name.Split('_'))[1]);
    }

    private ENUM.EVENT_TYPE GetTabEventType(GameObject clickedTabObj) {
        return (ENUM.EVENT_TYPE)Utility.LoadInt((clickedTabObj.name.Split('_'))[0]);
    }

    /// <summary>
    /// Pairs array index i with event type i, so eventObjArray must be ordered by the enum's
    /// numeric values. A type past the end of the array has no board.
    /// </summary>
    private void InitialDictionary() {
        eventTypeMainBoardObjMapDic.Clear();
        for (int i = 0; i < eventObjArray.Length; i++) {
            eventTypeMainBoardObjMapDic.Add((ENUM.EVENT_TYPE)i, eventObjArray[i]);
        }
    }

    /// <summary>
    /// Spawns one tab per event id of every activity, in dictionary order. It then refreshes the
    /// red points and clicks either the forced tab or the first spawned one.
    /// </summary>
    private void CreateTabsAndChangeToFirstTab() {
        GameObject targetTabObj = null;

        int i = 0;
        foreach (string activityDataId in GameAPI.Instance.GetEvent_Get_Activity_List().activity_data.data_Dict.Keys) {
            var activityData = GameAPI.Instance.GetEvent_Get_Activity_List().activity_data.GetData(activityDataId);
            // The template tab gets the unselected sprite and a visible red point before tabs are
            // spawned from it.
            tabObj.GetComponent<Image>("Image").sprite = SpriteManager.Instance.LoadSprite(UNSELECT_TAB_SPRITE_NAME);
            tabObj.transform.Find("RedPoint_Image").gameObject.SetActive(true);
            // activity_name is read in step with activity_id, so i restarts for each activity.
            i = 0;

            foreach (string eventId in activityData.activity_id) {
                GameObject targetObj = PoolManager.Instance.SpawnInList(TAB_OBJECT_TAG, tabObj, m_tabObjList);
                EventListenerScroll.Get(targetObj).onClick = OnClickFunction;
                // Example: activity_type 5 and id "301" give the name "5_301", which
                // GetTabEventType and GetTabEventId read back.
                targetObj.name = activityData.activity_type + "_" + eventId;
                targetObj.GetComponent<Text>("Text").text = activityData.activity_name[i];				

                targetObj.SetActive(true);

                if (targetTabObj == null) {																		// 計算是否是第一個有效tab
                    targetTabObj = targetObj;
                }

                i++;
            }
        }

        RefreshAllTabsRedPoint();

        // If the forced id matches no tab, targetTabObj becomes null and no tab is opened.
        if (forceStartEventId != string.Empty) {
            targetTabObj = GetTargetTabByEventId(forceStartEventId);
        }

        forceStartEventId = string.Empty;

        // With no tabs at all, nothing is clicked and every board stays hidden from Reset.
        if (targetTabObj != null) {
            OnClickFunction(targetTabObj);
        }
    }

    /// <summary>
    /// Searches the spawned tabs by parsed id and returns the first match, or null.
    /// </summary>
    private GameObject GetTargetTabByEventId(string eventId) {
        foreach (var obj in m_tabObjList) {
            if (GetTabEventId(obj) == eventId) {
                return obj;
            }
        }

        return null;
    }

    /// <summary>
    /// Rebuilds the tabs after Reset, either from a freshly fetched activity list or from the
    /// cached one, optionally removing one event id first. Here base.In runs after Preload without
    /// waiting for a refetch.
    /// </summary>
    public void ResetTabs(bool reGetData = false, string eventIdRemoved = "") {
        Reset();

        if (reGetData) {
            GameAPI.Instance.Event_Get_Activity_List((isSuccess, errorCode, userData) => {
                if (isSuccess) {
                    CreateTabsAndChangeToFirstTab();
                }	
            });
        } else {
            // The removal happens only when eventIdRemoved passes StringCheck.
            if (eventIdRemoved.StringCheck()) {
               RemoveTargetEventIdOfActivityList(eventIdRemoved);
            }
            CreateTabsAndChangeToFirstTab();
        }

        AssetBundleManager.Instance.LoadBackground("gacha_bg", bg_RawImage, true, () => {
            Utility.SetAlpha(bg_RawImage.transform, 1f);
        });
        AssetBundleManager.Instance.Preload(() => {
            base.In();
        });
    }

    /// <summary>
    /// Edits the cached activity list in place. In each activity holding the id, it drops the first
    /// occurrence from activity_id and the name at the same index from activity_name, keeping the
    /// two arrays aligned. Example: ids [a,b,c] and names [A,B,C] with b removed become [a,c] and
    /// [A,C].
    /// </summary>
    private void RemoveTargetEventIdOfActivityList(string eventIdRemoved) {
        foreach (var activityKey in GameAPI.Instance.GetEvent_Get_Activity_List().activity_data.data_Dict.Keys) {
            var activityData = GameAPI.Instance.GetEvent_Get_Activity_List().activity_data.GetData(activityKey);
            if (activityData.activity_id.Contains(eventIdRemoved)) {
                var activityList = GameAPI.Instance.GetEvent_Get_Activity_List().activity_data.GetData(activityKey).activity_id.ToList();
                int removedIndex = activityList.IndexOf(eventIdRemoved);
                activityList.RemoveAt(removedIndex);
                GameAPI.Instance.GetEvent_Get_Activity_List().activity_data.GetData(activityKey).activity_id = activityList.ToArray();
                var nameList = activityData.activity_name.ToList();
                nameList.RemoveAt(removedIndex);
                activityData.activity_name = nameList.ToArray();
            }
        }
    }
}
