/*
 * Result screen shown after a cave stage. SetInfo stores the clear time. In hides the guardian
 * image, starts loading the party leader's Spine and the active guardian, registers OnBack as the
 * back handler, and calls base.In only inside the asset bundle preload callback. OnIn then runs
 * RefreshUI, which fills level and exp, time, gold, paged drop slots, bonus loot and the condition
 * text. A stage number above 1000, taken after stripping "cave_", selects the special-stage data
 * in both the condition and the bonus lookups. Skip loads the Menu scene and closes the popup, and
 * OnOut drops the loaded texture and skeleton asset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Spine.Unity;
using ElneRo;

public class Popup_CaveFinish : GamePanel
{
    public RawImage guardRawImage;
    public SkeletonGraphic charSpine;
    public Text continueText;
    public Text goldText;
    public Text clearStageTimeText;
    public Text playerLvText;
    public ScrollSnap itemSnap;
    public GameObject itemObj;
    public GameObject itemLayoutObj;
    public GameObject conditionObj;
    public GameObject leftArrowObj;
    public GameObject rightArrowObj;
    public GameObject skipObj;
    public GameObject bonusReward_Obj;
    public GameObject playerExp_Obj;

    /// <summary>
    /// Filled from the first SetInfo argument and shown by SetClearStageTime.
    /// </summary>
    private int clearStageTime = 0;
    /// <summary>
    /// Gate for OnBack: while it is false the back handler returns without doing anything.
    /// </summary>
    private bool canClickBack = false;

    private readonly string ITEM_LAYOUT_OBJ_TAG = "ITEM_LAYOUT_OBJ_TAGTAG";
    private readonly string ITEM_OBJ_TAG = "ITEM_OBJ_TAG";
    private readonly string CONDITION_OBJ_TAG = "CONDITION_OBJ_TAG";
    /// <summary>
    /// Drop slots per layout page; for example, 12 drops fill pages of 5, 5 and 2.
    /// </summary>
    private readonly int MAX_ITEM_AMOUNT_IN_ONE_GROUP = 5;
    private List<GameObject> m_ItemLayoutObjList = new List<GameObject>();
    private List<GameObject> m_ItemObjList = new List<GameObject>();
    private List<GameObject> m_ConditionObjList = new List<GameObject>();

    /// <summary>
    /// Listeners and the fixed label are set up once per instance here, not on each open.
    /// </summary>
    private void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    protected override void OnOut()
    {
        // Drops the guardian texture and character skeleton references when the popup goes out.
        guardRawImage.texture = null;
        charSpine.skeletonDataAsset = null;
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get(skipObj).onClick = OnClickFunction;
        itemSnap.onPageChange += OnPageChange;
    }

    public override void SetInfo(params object[] _data)
    {
        // Only the first argument is read, converted by Utility.LoadInt with 0 as its second
        // argument.
        clearStageTime = Utility.LoadInt(_data[0], 0);
    }

    private void OnPageChange(int page)
    {
        // On page 0 the left arrow hides and on the last page (MaxPage - 1) the right one hides,
        // so with a single page both are hidden.
        leftArrowObj.SetActive(page != 0);
        rightArrowObj.SetActive(page != itemSnap.MaxPage - 1);
    }

    private void SetUILocalizationLabel()
    {
        continueText.text = Localization.GetString("009000028");
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == skipObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con01");
            // The scene load coroutine is started on this component, and the popup is closed right
            // after starting it.
            StartCoroutine(GameManager.Instance.LoadScene("Menu"));
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CaveFinish);
        }
    }

    protected override void OnIn()
    {
        RefreshUI();
    }

    public override void In()
    {
        // The guardian image stays hidden until SetGuardRawImage's load callback shows it.
        guardRawImage.gameObject.SetActive(false);
        SetCharSpine();
        SetGuardRawImage();
        // While this popup is up, the game's back action goes to OnBack.
        GameManager.Instance.onBack = this.OnBack;
        // base.In is deferred into the preload callback rather than called directly.
        AssetBundleManager.Instance.Preload(() =>
        {
            base.In();
        });
    }

    private void RefreshUI()
    {
        SetExpAndLv();
        SetClearStageTime();
        SetGold();
        CreateAttachmentAndSetInfo();
        SetBonus();
        string _stage = DataManager.Instance.GetLastEnteredStageInfo().stageId;
        // "cave_12" becomes 12 and "cave_1003" becomes 1003.
        int _stage_num = Utility.LoadInt(_stage.Replace("cave_", string.Empty));
        int _condition_num = 0;
        // Stages above 1000 use their own number as the cave_data key; others use today's floor.
        // For example, "cave_1003" reads row "1003", while "cave_12" reads the row for
        // today_floor.
        if (_stage_num > 1000)
        {
            _condition_num = _stage_num;
        }
        else
        {
            _condition_num = GameAPI.Instance.GetCave_Current().today_floor;
        }

        string _conditionTableKey = GameAPI.Instance.GetMaster_Data_Seldom().cave_data.GetData(_condition_num.ToString()).condition_info;
        string _conditionString = string.Empty;
        // Type 1 shows the localized text alone, and types 2 and 3 both pass condition_value into
        // it. Any other type leaves the string empty.
        switch (GameAPI.Instance.GetMaster_Data_Seldom().cave_data.GetData(_condition_num.ToString()).condition_type)
        {
            case 1:
                _conditionString = Localization.GetString(_conditionTableKey);
                break;
            case 2:
                _conditionString = Localization.GetString(_conditionTableKey, GameAPI.Instance.GetMaster_Data_Seldom().cave_data.GetData(_condition_num.ToString()).condition_value);
                break;
            case 3:
                _conditionString = Localization.GetString(_conditionTableKey, GameAPI.Instance.GetMaster_Data_Seldom().cave_data.GetData(_condition_num.ToString()).condition_value);
                break;
        }

        conditionObj.GetComponent<Text>("Text").text = _conditionString;
    }

    private void SetBonus()
    {
        string _stage = DataManager.Instance.GetLastEnteredStageInfo().stageId;
        int _stage_num = Utility.LoadInt(_stage.Replace("cave_", string.Empty));
        // The same over-1000 split chooses the data source: special stages read the special
        // fight-start response, others the normal one.
        if (_stage_num > 1000)
        {
            //1.有無獎勵
            if (GameAPI.Instance.GetCave_Special_Fight_Start().cave_special_loot.Length != 0)
            {
                // Only loot entry 0 is shown, and it is written into itemObj itself, the same
                // object CreateAttachmentAndSetInfo uses as the template for drop slots.
                bonusReward_Obj.SetActive(true);
                bonusReward_Obj.GetComponent<Text>("Title_Text").text = Localization.GetString("010000042");

                //2.是什麼類型
                if (GameAPI.Instance.GetCave_Special_Fight_Start().cave_special_loot[0].reward_type == 2)
                {
                    //3.是幾lv
                    if (DataManager.Instance.GetItemType(GameAPI.Instance.GetCave_Special_Fight_Start().cave_special_loot[0].reward_id) == 6 ||
                    DataManager.Instance.GetItemType(GameAPI.Instance.GetCave_Special_Fight_Start().cave_special_loot[0].reward_id) == 4)
                    {
                        // Item types 4 and 6 also get reward_lv. Reward type 3 is shown as
                        // Currency, and any other reward type leaves itemObj unchanged.
                        itemObj.GetComponent<Item_OneSlot2>().SetInfo(
                            GameAPI.Instance.GetCave_Special_Fight_Start().cave_special_loot[0].reward_id,
                            GameAPI.Instance.GetCave_Special_Fight_Start().cave_special_loot[0].quantity,
                            GameAPI.Instance.GetCave_Special_Fight_Start().cave_special_loot[0].reward_lv,
                            ENUM.ItemOneSlotType.Item);
                    }
                    else
                    {
                        itemObj.GetComponent<Item_OneSlot2>().SetInfo(
                            GameAPI.Instance.GetCave_Special_Fight_Start().cave_special_loot[0].reward_id,
                            GameAPI.Instance.GetCave_Special_Fight_Start().cave_special_loot[0].quantity,
                            ENUM.ItemOneSlotType.Item);
                    }
                }
                else if (GameAPI.Instance.GetCave_Special_Fight_Start().cave_special_loot[0].reward_type == 3)
                {
                    //直接吃獎勵 + 數量
                    itemObj.GetComponent<Item_OneSlot2>().SetInfo(
                        GameAPI.Instance.GetCave_Special_Fight_Start().cave_special_loot[0].reward_id,
                        GameAPI.Instance.GetCave_Special_Fight_Start().cave_special_loot[0].quantity,
                        ENUM.ItemOneSlotType.Currency);
                }
            }
            else
            {
                bonusReward_Obj.SetActive(false);
            }

        }
        else
        {
            // Ordinary stages read the same fields from the normal fight-start response and follow
            // the same rules as the branch above.
            if (GameAPI.Instance.GetCave_Fight_Start().cave_special_loot.Length != 0)
            {
                bonusReward_Obj.SetActive(true);
                bonusReward_Obj.GetComponent<Text>("Title_Text").text = Localization.GetString("010000042");

                //2.是什麼類型
                if (GameAPI.Instance.GetCave_Fight_Start().cave_special_loot[0].reward_type == 2)
                {
                    //3.是幾lv
                    if (DataManager.Instance.GetItemType(GameAPI.Instance.GetCave_Fight_Start().cave_special_loot[0].reward_id) == 6 ||
                    DataManager.Instance.GetItemType(GameAPI.Instance.GetCave_Fight_Start().cave_special_loot[0].reward_id) == 4)
                    {
                        itemObj.GetComponent<Item_OneSlot2>().SetInfo(
                            GameAPI.Instance.GetCave_Fight_Start().cave_special_loot[0].reward_id,
                            GameAPI.Instance.GetCave_Fight_Start().cave_special_loot[0].quantity,
                            GameAPI.Instance.GetCave_Fight_Start().cave_special_loot[0].reward_lv,
                            ENUM.ItemOneSlotType.Item);
                    }
                    else
                    {
                        itemObj.GetComponent<Item_OneSlot2>().SetInfo(
                            GameAPI.Instance.GetCave_Fight_Start().cave_special_loot[0].reward_id,
                            GameAPI.Instance.GetCave_Fight_Start().cave_special_loot[0].quantity,
                            ENUM.ItemOneSlotType.Item);
                    }
                }
                else if (GameAPI.Instance.GetCave_Fight_Start().cave_special_loot[0].reward_type == 3)
                {
                    //直接吃獎勵 + 數量
                    itemObj.GetComponent<Item_OneSlot2>().SetInfo(
                        GameAPI.Instance.GetCave_Fight_Start().cave_special_loot[0].reward_id,
                        GameAPI.Instance.GetCave_Fight_Start().cave_special_loot[0].quantity,
                        ENUM.ItemOneSlotType.Currency);
                }
            }
            else
            {
                bonusReward_Obj.SetActive(false);
            }

        }
    }

    private void SetClearStageTime()
    {
        // The stored clearStageTime is inserted into the localized format pattern.
        clearStageTimeText.text = string.Format(Localization.GetString("009000025"), clearStageTime);
    }

    private void SetCharSpine()
    {
        string _charId = string.Empty;
        UnityEngine.Events.UnityAction _callBack;
        // Uses the first non-zero member id of the party chosen by use_party. If every slot is 0,
        // _charId stays empty and the empty id is passed to the loader.
        foreach (int _peopleId in GameAPI.Instance.GetPlayer_Party().party_data[GameAPI.Instance.GetPlayer_Party().use_party.ToString()])
        {
            if (_peopleId != 0)
            {
                _charId = _peopleId.ToString();
                break;
            }
        }

        // Runs after the Spine loads: reinitializes the graphic and loops "idle" on track 0.
        _callBack = () =>
        {
            charSpine.Initialize(true);
            charSpine.AnimationState.SetAnimation(0, "idle", true);
        };

        AssetBundleManager.Instance.LoadCharacterSpine(_charId, charSpine, false, _callBack);
    }

    private void SetExpAndLv()
    {
        // The exp target comes from the next level's row. For example, level 9 reads row "10";
        // with exp 300 and a target of 1200, the bar fills 0.25 and the text reads "300/1200".
        int _needExp = GameAPI.Instance.GetMaster_Data_Sometimes().user_level_data.GetData((GameAPI.Instance.GetPlayer_Me().user_data.level + 1).ToString()).exp;
        playerLvText.text = "Lv." + GameAPI.Instance.GetPlayer_Me().user_data.level;
        playerExp_Obj.GetComponent<Image>("Image").fillAmount = (float)GameAPI.Instance.GetPlayer_Me().user_data.exp / (float)_needExp;
        playerExp_Obj.GetComponent<Text>("Text").text = GameAPI.Instance.GetPlayer_Me().user_data.exp + "/" + _needExp;
    }

    private void CreateAttachmentAndSetInfo()
    {
        GameObject createdItemLayoutObj = null;
        CLASS.StageInfo _stageReferrence = DataManager.Instance.GetLastEnteredStageInfo();
        // Both pools are emptied before rebuilding, so repeated opens do not accumulate slots.
        PoolManager.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
        PoolManager.Instance.DespawnList(ITEM_LAYOUT_OBJ_TAG, m_ItemLayoutObjList);

        for (var i = 0; i < _stageReferrence.dropArray.Length; i++)
        {
            //1.生出layout
            if (i % MAX_ITEM_AMOUNT_IN_ONE_GROUP == 0)
            {
                // A new layout starts at i = 0, 5, 10 and so on. It is parented beside the
                // template so ScrollSnap treats each one as a page.
                createdItemLayoutObj = PoolManager.Instance.SpawnInList(ITEM_LAYOUT_OBJ_TAG, itemLayoutObj, m_ItemLayoutObjList);
                createdItemLayoutObj.transform.SetParent(itemLayoutObj.transform.parent);
                createdItemLayoutObj.SetActive(true);
            }

            //2.生出ItemObjSlot
            GameObject _createdObj = PoolManager.Instance.SpawnInList(ITEM_OBJ_TAG, itemObj, m_ItemObjList);
            // Each slot goes into the most recently created layout; with an empty dropArray the
            // loop never runs and no layout is created.
            _createdObj.transform.SetParent(createdItemLayoutObj.transform);
            // Slots are scaled to 0.7 on x and y to fit five in a layout.
            _createdObj.transform.localScale = new Vector3(0.7f, 0.7f, 1);
            _createdObj.GetComponent<Item_OneSlot2>().SetInfo(
                _stageReferrence.dropArray[i].id,
                _stageReferrence.dropArray[i].count,
                _stageReferrence.dropArray[i].type).EnableLongPressShowItemDetail();
            _createdObj.SetActive(true);
        }
    }

    private void SetGuardRawImage()
    {
        string _guardCurrentGotId = string.Empty;
        bool _isTheFollowGuardAlreadyGot = false;

        // Picks the first guardian with guardian_using == 1 in dictionary enumeration order and
        // stops there.
        foreach (string _key in GameAPI.Instance.GetPlayer_Guardian().guardian_data.data_Dict.Keys)
        {
            if (GameAPI.Instance.GetPlayer_Guardian().guardian_data.GetData(_key).guardian_using == 1)
            {
                _guardCurrentGotId = _key;
                _isTheFollowGuardAlreadyGot = true;
                break;
            }
        }

        if (_isTheFollowGuardAlreadyGot)
        {
            // The image is shown only from the load callback, so it stays hidden while the
            // guardian loads.
            AssetBundleManager.Instance.LoadGuardian(_guardCurrentGotId, guardRawImage, false, () =>
            {
                guardRawImage.gameObject.SetActive(true);
            });
        }
        else
        {
            guardRawImage.gameObject.SetActive(false);
        }
    }

    private void SetGold()
    {
        // Builds the text with a leading plus sign, so 150 gives "+150"; the object is then
        // hidden.
        goldText.text = "+" + DataManager.Instance.GetLastEnteredStageInfo().gold;
        goldText.gameObject.SetActive(false);
    }

    private void OnBack()
    {
        // The popup stays open until canClickBack is true.
        if (!canClickBack)
        {
            return;
        }

        // The reverse of the skip path: the popup is closed first, then the Menu scene load is
        // started.
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CaveFinish);
        StartCoroutine(GameManager.Instance.LoadScene("Menu"));
    }
}
