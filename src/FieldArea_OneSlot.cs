/*
 * Runs one area slot on a field-exploration screen. It reads the player's exploration record and
 * the master data for one area key, works out a status (locked, idle, exploring or done), and
 * shows the matching child objects. SetInfo stores the key and calls RefreshUI. RefreshUI runs its
 * setters in a fixed order, because CalculateData and CheckFieldAreaStatus fill the fields that
 * every later step reads. Clicks on the slot and its three buttons go through OnClickFunction,
 * which branches on the stored status. Server calls there change the cached data on success and
 * then refresh. Each frame, Update turns a light effect and, while the area is exploring, updates
 * the countdown.
 */
using ElneRo;
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FieldArea_OneSlot : MonoBehaviour, IReset
{
    public GameObject confirmBtnObj;
    public GameObject blessingBtnObj;
    public GameObject unLockBtnObj;
    public GameObject enterHintTextObj;
    public GameObject blessingLvObj;
    public GameObject unlockHintObj;
    public GameObject exploreObj;
    public RawImage areaRawImage;
    public Image leftFrameImage;
    public Image rightFrameImage;
    public Transform lightTransform;
    /// <summary>
    /// Set in Awake to the "ImageNode" child of lightTransform, and turned every frame by
    /// CheckRotateTreasureBoxLightEffect.
    /// </summary>
    private Transform rotateLightTransform;
    public Image blessingImage;
    public Text titleText;
    public Text timeLeftText;
    public Text blessingLvText;
    public Text blessingAdditionText;

    private string fieldAreaKey;
    /// <summary>
    /// The area key is added to this prefix to build the one sprite name used for both the left and
    /// right frame images.
    /// </summary>
    private readonly string FIELD_EXPLORE_FRAME_SPRITE_BASE_NAME = "explore_frame_";
    private bool startCheckTimeLeft = false;

    /// <summary>
    /// Only CAN_LV_UP opens the level-up popup; the other three values just show a different toast.
    /// </summary>
    private enum BLESSING_BTN_STATUS
    {
        MAX_LV,
        EXPLORING,
        EXPLORE_DONE,
        CAN_LV_UP
    }

    /// <summary>
    /// Only SetBlessingBtn changes this, and it runs only for areas that are not locked, so a
    /// locked area keeps the default or the value from an earlier refresh.
    /// </summary>
    private BLESSING_BTN_STATUS blessingBtnStatus = BLESSING_BTN_STATUS.MAX_LV;
    /// <summary>
    /// Master record for this area key: name, images, unlock level and unlock quartz cost.
    /// </summary>
    private APIClass.Master_Data_Seldom.Explore_Data explore_data;
    /// <summary>
    /// Level row for the player's current map_lv, used for the blessing addition value.
    /// </summary>
    private APIClass.Master_Data_Seldom.Explore_Level_Data explore_level_data;
    /// <summary>
    /// The player's own record for this area: unlock flag, level, end time, difficulty and team.
    /// </summary>
    private APIClass.Explore_Get_Explore_List.Explore_Data player_explore_data;
    private ENUM.FIELD_EXPLORE_AREA_STATUS areaStatus = ENUM.FIELD_EXPLORE_AREA_STATUS.LOCK;
    /// <summary>
    /// Keyed by the difficulty enum's integer as a string, because SetExplore looks entries up with
    /// difficulty_type.ToString(); a value with no entry throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, string> difficultyDisplayStrDic = new Dictionary<string, string>();
    private Dictionary<string, Color> difficultyDisplayStrColorDic = new Dictionary<string, Color>();

    /// <summary>
    /// Entry point for the slot; fieldAreaKey and all data fields stay empty until this runs, so
    /// clicks before it would read empty data.
    /// </summary>
    public void SetInfo(string _fieldAreaKey)
    {
        fieldAreaKey = _fieldAreaKey;

        // The GameObject takes the area key as its name.
        name = fieldAreaKey;
        RefreshUI();
    }

    private void Awake()
    {
        // Handlers are registered once here, so SetInfo can be called again without adding
        // listeners twice.
        RegisterBtnsEvent();
        rotateLightTransform = lightTransform.Find("ImageNode");
    }

    private void Update()
    {
        CheckRotateTreasureBoxLightEffect();
        CheckTimeLeft();
    }

    /// <summary>
    /// All four sources share one handler, which tells them apart by comparing the clicked object;
    /// clicks on the slot body itself fall through to the final else branch.
    /// </summary>
    private void RegisterBtnsEvent()
    {
        EventListenerScroll.Get(confirmBtnObj).onClick = OnClickFunction;
        EventListenerScroll.Get(blessingBtnObj).onClick = OnClickFunction;
        EventListenerScroll.Get(unLockBtnObj).onClick = OnClickFunction;
        EventListenerScroll.Get(gameObject).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == confirmBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            switch (areaStatus)
            {
                case ENUM.FIELD_EXPLORE_AREA_STATUS.EXPLORING:
                    // Cost is the time left divided by 3600, rounded up, times 50, so every
                    // started hour costs 50 quartz; for example 5400 left gives 1.5, rounds to 2,
                    // costs 100, and 1 left still costs 50.
                    int fastCompleteExploreQuartzCost = Mathf.CeilToInt((player_explore_data.end_at - Utility.GetTimestamp(System.DateTime.Now)) / 3600f) * 50;
                    // Both quartz and cost are read when the popup opens, so the confirm check
                    // uses these values, not the balance at the time of the click.
                    int playerQuartz = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz();
                    string popPanelMessage = string.Format(Localization.GetString("034000046"), fastCompleteExploreQuartzCost);
                    UnityEngine.Events.UnityAction popPanelCancelBtnEvent = () =>
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                    };
                    UnityEngine.Events.UnityAction popPanelConfirmBtnEvent = () =>
                    {
                        if (playerQuartz >= fastCompleteExploreQuartzCost)
                        {
                            MonoBehaviourSingleton<GameAPI>.Instance.Explore_Explore_Finish_Quartz(fieldAreaKey, (isSuccess, errorCode, userData) =>
                            {
                                if (isSuccess)
                                {
                                    // Setting end_at one below now makes CheckFieldAreaStatus see
                                    // now > end_at and move the slot to EXPLORE_DONE on the
                                    // refresh that follows; on failure the popup stays open and
                                    // nothing changes.
                                    player_explore_data.end_at = (int)(Utility.GetTimestamp(System.DateTime.Now) - 1);
                                    RefreshUI();
                                    MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                                }
                            }, true);
                        }
                        else
                        {
                            // Too little quartz replaces the prompt with the buy-quartz message,
                            // and no request is sent.
                            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
                        }
                    };
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), popPanelMessage, popPanelConfirmBtnEvent, popPanelCancelBtnEvent);
                    break;
                // Only EXPLORING and EXPLORE_DONE do anything on confirm; LOCK and IDLE fall
                // through to default.
                case ENUM.FIELD_EXPLORE_AREA_STATUS.EXPLORE_DONE:
                    ReceiveReward();
                    break;
                default:
                    break;
            }
        }
        else if (clickedObj == blessingBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Uses the status saved by the last SetBlessingBtn run, not a fresh check.
            switch (blessingBtnStatus)
            {
                case BLESSING_BTN_STATUS.MAX_LV:
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("034000042"), 1);
                    break;
                case BLESSING_BTN_STATUS.EXPLORING:
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("034000043"), 1);
                    break;
                case BLESSING_BTN_STATUS.EXPLORE_DONE:
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("034000044"), 1);
                    break;
                case BLESSING_BTN_STATUS.CAN_LV_UP:
                    // The popup gets the area key and this slot component, so it can act on this
                    // slot.
                    MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ExploreBlessingLvUpConfirm, new object[] { fieldAreaKey, gameObject.GetComponent<FieldArea_OneSlot>() });
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ExploreBlessingLvUpConfirm);
                    break;
            }
        }
        else if (clickedObj == unLockBtnObj)
        {
            // Cost comes from master data and the balance is saved now, as with the speed-up
            // popup; unlike the other buttons, no sound plays when this popup opens.
            int unlockQuartzCost = explore_data.act_quartz_cost;
            int playerQuartz = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz();
            // Puts titleText into the message, so SetTitle must have run, which RefreshUI does.
            string popPanelMessage = string.Format(Localization.GetString("034000030"), unlockQuartzCost, titleText.text);
            UnityEngine.Events.UnityAction popPanelCancelBtnEvent = () =>
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
            };
            UnityEngine.Events.UnityAction popPanelConfirmBtnEvent = () =>
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                if (playerQuartz >= unlockQuartzCost)
                {
                    MonoBehaviourSingleton<GameAPI>.Instance.Explore_Explore_Id_Unlock(fieldAreaKey, (isSuccess, errorCode, userData) =>
                    {
                        if (isSuccess)
                        {
                            // map_unlock 1 takes the slot out of LOCK; end_at then decides between
                            // idle, exploring and done on the refresh.
                            player_explore_data.map_unlock = 1;
                            RefreshUI();
                            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                        }
                    }, true);
                }
                else
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
                }
            };
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), popPanelMessage, popPanelConfirmBtnEvent, popPanelCancelBtnEvent);
        }
        else
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // A click on the slot body acts only in IDLE and EXPLORE_DONE; locked and exploring
            // slots just play the sound.
            if (areaStatus == ENUM.FIELD_EXPLORE_AREA_STATUS.IDLE)
            {
                // The main exploration panel is told first, then the choice panel gets this area
                // key, and only then is it shown.
                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<FieldExploration_Main>(ENUM.GamePanelType.FieldExploration, ENUM.PanelType.Main).SetSelectDifficulty();
                MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.ExploreChoiceDifficulty, ENUM.PanelType.Main, new object[] { fieldAreaKey });
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.ExploreChoiceDifficulty);
            }
            else if (areaStatus == ENUM.FIELD_EXPLORE_AREA_STATUS.EXPLORE_DONE)
            {
                ReceiveReward();
            }
        }
    }

    /// <summary>
    /// Used by both the confirm button and a click on the slot body when the exploration is done.
    /// </summary>
    private void ReceiveReward()
    {
        MonoBehaviourSingleton<GameAPI>.Instance.Explore_Explore_Receive_Award(fieldAreaKey, (isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
            {
                // A zero end_at makes the next status check give IDLE.
                player_explore_data.end_at = 0;

                foreach (var data in MonoBehaviourSingleton<GameAPI>.Instance.GetExplore_Explore_Receive_Award().receive_list)
                {
                    // Only rewards of type 2 are added to the local item store here; other types
                    // in receive_list are skipped.
                    if (data.reward_type == 2)
                    {
                        MonoBehaviourSingleton<DataManager>.Instance.AddPlayerItem(data.reward_id, data.quantity);
                    }
                }

                // 原遠征隊伍所包含的角色要被移出正在遠征的清單
                string[] allExploreCharacterIdArray = MonoBehaviourSingleton<GameAPI>.Instance.GetExplore_Get_Explore_List().unit_id_list;
                // Keeps every global id not found in this area's team; for example global [a,b,c]
                // with team [b] gives [a,c]. A null team array makes Array.IndexOf throw
                // ArgumentNullException.
                string[] tarGetExploreAreaExploringCharIdArray = MonoBehaviourSingleton<GameAPI>.Instance.GetExplore_Get_Explore_List().explore_data.GetData(fieldAreaKey).unit_id_list;
                string[] newAllExploreCharacterIdArray = allExploreCharacterIdArray.Where(charId => System.Array.IndexOf(tarGetExploreAreaExploringCharIdArray, charId) == -1).ToArray();
                MonoBehaviourSingleton<GameAPI>.Instance.GetExplore_Get_Explore_List().unit_id_list = newAllExploreCharacterIdArray;
                // 清空該遠征區域承接的角色隊伍
                MonoBehaviourSingleton<GameAPI>.Instance.GetExplore_Get_Explore_List().explore_data.GetData(fieldAreaKey).unit_id_list = null;

                // The popup gets this slot and its record; RefreshUI is not called here.
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ReceiveExploreReward, new object[] { fieldAreaKey, gameObject.GetComponent<FieldArea_OneSlot>(), player_explore_data });
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ReceiveExploreReward);
            }
        }, true);
    }

    /// <summary>
    /// Order matters: the data fields and the status must be set before the blessing, visibility
    /// and explore steps read them.
    /// </summary>
    public void RefreshUI()
    {
        Reset();
        CalculateData();
        CheckFieldAreaStatus();
        SetBlessingLv();
        CheckActiveObj();
        SetTitle();
        SetBackGround();
        SetExplore();
        SetUnlockHint();
    }

    /// <summary>
    /// Required by IReset; its body is empty, so RefreshUI's first step changes nothing.
    /// </summary>
    public void Reset()
    {

    }

    private void SetTitle()
    {
        titleText.text = Localization.GetString(explore_data.name);
    }

    /// <summary>
    /// map_unlock 0 gives LOCK, end_at 0 gives IDLE, now strictly after end_at gives EXPLORE_DONE,
    /// and anything else, including now equal to end_at, gives EXPLORING.
    /// </summary>
    private void CheckFieldAreaStatus()
    {
        if (player_explore_data.map_unlock == 0)
        {
            areaStatus = ENUM.FIELD_EXPLORE_AREA_STATUS.LOCK;
        }
        else if (player_explore_data.end_at == 0)
        {
            areaStatus = ENUM.FIELD_EXPLORE_AREA_STATUS.IDLE;
        }
        else
        {
            if (Utility.GetTimestamp(System.DateTime.Now) > player_explore_data.end_at)
            {
                areaStatus = ENUM.FIELD_EXPLORE_AREA_STATUS.EXPLORE_DONE;
            }
            else
            {
                areaStatus = ENUM.FIELD_EXPLORE_AREA_STATUS.EXPLORING;
            }
        }
    }

    /// <summary>
    /// Turns child objects on or off for the current status and decides the blessing red dot.
    /// </summary>
    private void CheckActiveObj()
    {
        // 可祝福等級提升的條件
        APIClass.Master_Data_Seldom.Explore_Level_Data levelupData;
        int LevelUpQuartzCost = 0;
        int LevelUpStatusChangeCost = 0;
        int playerQuartz = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz();
        // Costs stay 0 at max level, and the level row is not looked up then.
        if (blessingBtnStatus != BLESSING_BTN_STATUS.MAX_LV)
        {
            // The next level's row is found by the string key map_lv + 1; for example level 3
            // looks up "4".
            levelupData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().explore_level_data.GetData((player_explore_data.map_lv + 1).ToString());
            LevelUpQuartzCost = levelupData.quartz_cost;
            LevelUpStatusChangeCost = levelupData.item_cost;
        }
        int playerLevelUpItemCount = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(CONST.EXPLORE_LV_UP_ITEM_ID);

        switch (areaStatus)
        {
            case ENUM.FIELD_EXPLORE_AREA_STATUS.LOCK:
                blessingLvObj.SetActive(false);
                enterHintTextObj.SetActive(false);
                exploreObj.SetActive(false);
                unlockHintObj.SetActive(true);
                break;
            case ENUM.FIELD_EXPLORE_AREA_STATUS.IDLE:
                blessingLvObj.SetActive(true);
                if (blessingBtnStatus == BLESSING_BTN_STATUS.MAX_LV)
                {
                    blessingBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(false);
                }
                else
                {
                    // The dot shows if either cost can be paid, not both; for example quartz cost
                    // 100 and item cost 3, with 50 quartz and 3 items, shows the dot.
                    blessingBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(playerQuartz >= LevelUpQuartzCost || playerLevelUpItemCount >= LevelUpStatusChangeCost);
                }
                enterHintTextObj.SetActive(true);
                exploreObj.SetActive(false);
                unlockHintObj.SetActive(false);
                break;
            // Exploring shows the walking character and the timer and hides the treasure box;
            // EXPLORE_DONE does the reverse.
            case ENUM.FIELD_EXPLORE_AREA_STATUS.EXPLORING:
                blessingLvObj.SetActive(true);
                blessingBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(false);
                enterHintTextObj.SetActive(false);
                exploreObj.SetActive(true);
                exploreObj.transform.Find("TreasureBox").gameObject.SetActive(false);
                exploreObj.transform.Find("Char_SkeletonGraphic").gameObject.SetActive(true);
                timeLeftText.gameObject.SetActive(true);
                unlockHintObj.SetActive(false);
                break;
            case ENUM.FIELD_EXPLORE_AREA_STATUS.EXPLORE_DONE:
                blessingLvObj.SetActive(true);
                blessingBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(false);
                enterHintTextObj.SetActive(false);
                exploreObj.SetActive(true);
                exploreObj.transform.Find("TreasureBox").gameObject.SetActive(true);
                exploreObj.transform.Find("Char_SkeletonGraphic").gameObject.SetActive(false);
                timeLeftText.gameObject.SetActive(false);
                unlockHintObj.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Loads the three data records for the current key and level, then rebuilds the difficulty
    /// tables.
    /// </summary>
    private void CalculateData()
    {
        player_explore_data = MonoBehaviourSingleton<GameAPI>.Instance.GetExplore_Get_Explore_List().explore_data.GetData(fieldAreaKey);
        explore_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().explore_data.GetData(fieldAreaKey);
        explore_level_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().explore_level_data.GetData(player_explore_data.map_lv.ToString());

        // Clearing first is needed because Add throws on a duplicate key, and this runs on every
        // refresh.
        difficultyDisplayStrDic.Clear();
        difficultyDisplayStrDic.Add(((int)ENUM.DIFFICULT.EASY).ToString(), Localization.GetString("026000006"));
        difficultyDisplayStrDic.Add(((int)ENUM.DIFFICULT.NORMAL).ToString(), Localization.GetString("026000007"));
        difficultyDisplayStrDic.Add(((int)ENUM.DIFFICULT.DIFFICULT).ToString(), Localization.GetString("026000008"));
        difficultyDisplayStrDic.Add(((int)ENUM.DIFFICULT.VERYDIFFICULT).ToString(), Localization.GetString("034000031"));
        difficultyDisplayStrColorDic.Clear();
        difficultyDisplayStrColorDic.Add(((int)ENUM.DIFFICULT.EASY).ToString(), Utility.HexToColor("70f81eff"));
        difficultyDisplayStrColorDic.Add(((int)ENUM.DIFFICULT.NORMAL).ToString(), Utility.HexToColor("1cc9fbff"));
        difficultyDisplayStrColorDic.Add(((int)ENUM.DIFFICULT.DIFFICULT).ToString(), Utility.HexToColor("e82618ff"));
        difficultyDisplayStrColorDic.Add(((int)ENUM.DIFFICULT.VERYDIFFICULT).ToString(), Utility.HexToColor("ffb21cff"));
    }

    /// <summary>
    /// Skipped for locked slots, so their blessing UI and blessingBtnStatus are not updated.
    /// </summary>
    private void SetBlessingLv()
    {
        if (areaStatus == ENUM.FIELD_EXPLORE_AREA_STATUS.LOCK)
        {
            return;
        }
        string blessingSpriteId = explore_data.blessing_img;
        blessingImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(blessingSpriteId);
        blessingLvText.text = "Lv." + player_explore_data.map_lv;
        // Blessing name on the first line, then the level's addition_value put into the localized
        // format.
        blessingAdditionText.text = Localization.GetString(explore_data.blessing_name) + "\n" + string.Format(Localization.GetString("034000015"), explore_level_data.addition_value);
        SetBlessingBtn();
    }

    private void SetBlessingBtn()
    {
        int curBlessingLv = player_explore_data.map_lv;
        // The last key of the level table, parsed with a fallback of 0, is taken as the max level;
        // for example with keys "1" to "5", map_lv 5 gives MAX_LV.
        int maxBlessingLv = Utility.LoadInt(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().explore_level_data.data_Dict.Keys.Last(), 0);
        if (curBlessingLv >= maxBlessingLv)
        {
            blessingBtnStatus = BLESSING_BTN_STATUS.MAX_LV;
        }
        else
        {
            // Below max level, the button is usable only when the area is idle; exploring or done
            // blocks it with its own toast.
            if (areaStatus == ENUM.FIELD_EXPLORE_AREA_STATUS.EXPLORING)
            {
                blessingBtnStatus = BLESSING_BTN_STATUS.EXPLORING;
            }
            else if (areaStatus == ENUM.FIELD_EXPLORE_AREA_STATUS.EXPLORE_DONE)
            {
                blessingBtnStatus = BLESSING_BTN_STATUS.EXPLORE_DONE;
            }
            else
            {
                blessingBtnStatus = BLESSING_BTN_STATUS.CAN_LV_UP;
            }
        }
        // A white tint marks the button as usable and gray marks it as blocked, matching the toast
        // branches in OnClickFunction.
        if (blessingBtnStatus == BLESSING_BTN_STATUS.CAN_LV_UP)
        {
            Utility.SetColor(blessingBtnObj.transform, Color.white);
        }
        else
        {
            Utility.SetColor(blessingBtnObj.transform, Color.gray);
        }
    }

    private void SetBackGround()
    {
        string spriteName = FIELD_EXPLORE_FRAME_SPRITE_BASE_NAME + fieldAreaKey;
        string bgImageName = explore_data.place_img;
        // Both side frames use the same sprite, built from the prefix and the area key.
        leftFrameImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(spriteName);
        rightFrameImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(spriteName);
        // The background image is loaded through the asset bundle manager straight into the
        // RawImage.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(bgImageName, areaRawImage);
    }

    /// <summary>
    /// Fills the explore panel only for EXPLORING and EXPLORE_DONE; it reads both difficulty
    /// tables, so CalculateData must run first.
    /// </summary>
    private void SetExplore()
    {
        if (areaStatus == ENUM.FIELD_EXPLORE_AREA_STATUS.LOCK || areaStatus == ENUM.FIELD_EXPLORE_AREA_STATUS.IDLE)
        {
            return;
        }
        Utility.GetComponent<Text>(exploreObj, "Difficulty/Value_Text").text = difficultyDisplayStrDic[player_explore_data.difficulty_type.ToString()];
        Utility.GetComponent<Text>(exploreObj, "Difficulty/Value_Text").color = difficultyDisplayStrColorDic[player_explore_data.difficulty_type.ToString()];
        if (areaStatus == ENUM.FIELD_EXPLORE_AREA_STATUS.EXPLORING)
        {
            Utility.GetComponent<Text>(exploreObj, "Status/Text").text = Localization.GetString("034000018");
            Utility.GetComponent<Text>(exploreObj, "Status/Text").color = Utility.HexToColor("b4fc07ff");
            Utility.GetComponent<Text>(exploreObj, "ConfirmBtn/Text").text = Localization.GetString("034000020");
            Utility.GetComponent<Image>(exploreObj, "ConfirmBtn/Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("common_button_yellow2");
            // A zero scale hides the character while the spine loads; SetSpineAfterInitialDone
            // sets the visible scale after the animation starts.
            exploreObj.transform.Find("Char_SkeletonGraphic").localScale = Vector3.zero;
            UnityEngine.Events.UnityAction finishedFunc = () =>
            {
                StartCoroutine(SetSpineAfterInitialDone());
            };
            // Loads the spine for the first unit in the team; an empty list makes First throw
            // InvalidOperationException.
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine(player_explore_data.unit_id_list.First(), Utility.GetComponent<SkeletonGraphic>(exploreObj, "Char_SkeletonGraphic"), false, finishedFunc);
        }
        else
        {
            Utility.GetComponent<Text>(exploreObj, "Status/Text").text = Localization.GetString("034000019");
            Utility.GetComponent<Text>(exploreObj, "Status/Text").color = Color.white;
            Utility.GetComponent<Text>(exploreObj, "ConfirmBtn/Text").text = Localization.GetString("034000021");
            Utility.GetComponent<Image>(exploreObj, "ConfirmBtn/Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("common_button_red2");
        }
    }

    /// <summary>
    /// Runs after the spine asset is loaded: re-initialises the graphic, waits each frame until
    /// AnimationState exists, loops "walk" on track 0, then sets the scale to 1.5.
    /// </summary>
    private IEnumerator SetSpineAfterInitialDone()
    {
        Utility.GetComponent<SkeletonGraphic>(exploreObj, "Char_SkeletonGraphic").Initialize(true);
        yield return new WaitUntil(() => Utility.GetComponent<SkeletonGraphic>(exploreObj, "Char_SkeletonGraphic").AnimationState != null);
        Utility.GetComponent<SkeletonGraphic>(exploreObj, "Char_SkeletonGraphic").AnimationState.SetAnimation(0, "walk", true);
        exploreObj.transform.Find("Char_SkeletonGraphic").localScale = new Vector3(1.5f, 1.5f, 1f);
    }

    /// <summary>
    /// Turns the character object back on, but only while the area is exploring.
    /// </summary>
    public void PlaySpine()
    {
        if (areaStatus == ENUM.FIELD_EXPLORE_AREA_STATUS.EXPLORING)
        {
            Utility.GetComponent<SkeletonGraphic>(exploreObj, "Char_SkeletonGraphic").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Only locked slots show the required level and the unlock quartz cost.
    /// </summary>
    private void SetUnlockHint()
    {
        if (areaStatus != ENUM.FIELD_EXPLORE_AREA_STATUS.LOCK)
        {
            return;
        }
        int needLv = explore_data.act_lv;
        int quartzCost = explore_data.act_quartz_cost;
        Utility.GetComponent<Text>(unlockHintObj, "Text").text = string.Format(Localization.GetString("034000023"), needLv);
        Utility.GetComponent<Text>(unlockHintObj, "Btn/Text").text = string.Format(Localization.GetString("034000041"), quartzCost);
    }

    /// <summary>
    /// Turns 0.5 degrees a frame about the negative z axis while the light's parent is active, so
    /// speed depends on frame rate: at 60 fps that is 30 degrees a second.
    /// </summary>
    private void CheckRotateTreasureBoxLightEffect()
    {
        if (lightTransform.parent.gameObject.activeSelf)
        {
            rotateLightTransform.Rotate(new Vector3(0, 0, -1), 0.5f);
        }
    }

    /// <summary>
    /// Runs every frame; the end_at check keeps a cleared record from being timed.
    /// </summary>
    private void CheckTimeLeft()
    {
        // 正在遠征才會需要檢查倒數時間
        if (areaStatus == ENUM.FIELD_EXPLORE_AREA_STATUS.EXPLORING && player_explore_data.end_at != 0)
        {
            CLASS.TimeLeftInfo timeLeftInfo = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(player_explore_data.end_at, true);
            if (timeLeftInfo.timeOut)
            {
                // A reported timeout re-runs the whole refresh so status and visibility move on;
                // otherwise only the text changes.
                RefreshUI();
            }
            else
            {
                timeLeftText.text = timeLeftInfo.displayString;
            }
        }
    }
}
