/*
 * Shows the exploration screen. On entry it loads music and the background, then asks the server
 * for the player's explore list. Only after that request succeeds and assets preload does it build
 * the field slots and call base.In to open the panel. Slots come from the master explore_data keys
 * and are pooled into pages of three inside a ScrollSnap, whose page events toggle the arrows. Two
 * flags, set from outside through SetSelectDifficulty and by the time-selection popup, decide the
 * music on leaving and whether the difficulty panel is dropped from panel history on the next
 * OnIn.
 */
using System.Collections.Generic;
using UnityEngine;
using ElneRo;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

// 探索關卡

public class FieldExploration_Main : GamePanel
{
    public RawImage bgRawImage;
    public Text hintText; // 提示文字
    public GameObject helpBtnObj; // 說明按紐

    public GameObject leftArrowObj;
    public GameObject rightArrowObj;
    public GameObject fieldAreaObj; // 一個一個探索翻頁物件
    public GameObject fieldAreaLayoutObj; // 一個一個探索欄位翻頁物件
    public ScrollSnap fieldAreaSnap; // 探索欄位

    /// <summary>
    /// Page size used by CreateFieldExploreObjAndSetInfo; for example, 7 areas give pages of 3, 3
    /// and 1.
    /// </summary>
    private readonly int MAX_FIELD_AREA_AMOUNT_IN_ONE_GROUP = 3; // 一頁最多顯示探索欄位數量
    private readonly string FIELD_AREA_LAYOUT_OBJ_TAG = "FIELD_AREA_LAYOUT_OBJ_TAG";
    private readonly string FIELD_AREA_OBJ_TAG = "FIELD_AREA_OBJ_TAG";
    /// <summary>
    /// Pooled page objects and slot objects; both lists go back to the PoolManager under their tags
    /// in Reset and before every rebuild.
    /// </summary>
    private List<GameObject> m_FieldAreaLayoutObjList = new List<GameObject>(); // 宣告的每頁集合物件
    private List<GameObject> m_FieldAreaObjList = new List<GameObject>();

    /// <summary>
    /// Set by SetSelectDifficulty and cleared by Reset; while true, OnOut keeps the adventure music
    /// instead of switching back to lobby music.
    /// </summary>
    public bool isSelectDifficulty; // 是否已經選擇困難度
    /// <summary>
    /// Set to true by Popup_SelectExploreTime after an exploration starts, and cleared again the
    /// first time OnIn reads it.
    /// </summary>
    public bool removeExploreChoiceDifficultyPanel;

    #region INITIAL

    void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    private void SetUILocalizationLabel()
    {
        hintText.text = Localization.GetString("034000013");
        // These labels are written onto the fieldAreaObj template that slots are spawned from, not
        // onto each spawned slot.
        Utility.GetComponent<Text>(fieldAreaObj, "FieldArea/BlessingLv/Btn/Text").text = Localization.GetString("034000016"); // 祈願
        Utility.GetComponent<Text>(fieldAreaObj, "FieldArea/Hint_Text").text = Localization.GetString("034000017"); // 該探查區域尚未開放
        Utility.GetComponent<Text>(fieldAreaObj, "FieldArea/Explore/Difficulty/Title_Text").text = Localization.GetString("034000014"); // 選擇困難度
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;

        fieldAreaSnap.onPageChange += OnPageChange;
    }

    private void OnPageChange(int page)
    {
        leftArrowObj.SetActive(page != 0);
        // MaxPage - 1 is the last page index, so with a single page both arrows are hidden.
        rightArrowObj.SetActive(page != fieldAreaSnap.MaxPage - 1);
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == helpBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, new object[] { "034000040" });
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
    }
    #endregion

    void Reset()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(FIELD_AREA_OBJ_TAG, m_FieldAreaObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(FIELD_AREA_LAYOUT_OBJ_TAG, m_FieldAreaLayoutObjList);
        isSelectDifficulty = false;
    }

    protected override void OnOut()
    {
        // Reset runs after this check, so the flag is read before it is cleared.
        if (isSelectDifficulty == false)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("lobby_bgm_Loop");
        }

        Reset();
        bgRawImage.texture = null;
    }

    public override void In()
    {
        Reset();
        // Both tracks are loaded because the adventure track plays on entry and the lobby track
        // may be needed on leaving.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBGM("adventure_bgm_Loop");
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBGM("lobby_bgm_Loop");
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("explore_bg", bgRawImage);

        // The panel opens only through base.In inside the nested callbacks; if the list request
        // fails, nothing is built and base.In is never called.
        MonoBehaviourSingleton<GameAPI>.Instance.Explore_Get_Explore_List((isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
            {
                CreateFieldExploreObjAndSetInfo();
                MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>
                {
                    MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("adventure_bgm_Loop");

                    base.In();
                });
            }
        });
    }

    protected override void OnIn()
    {
        // Removes the difficulty-choice panel from panel history once, after the time popup has
        // started an exploration and reopened this panel.
        if (removeExploreChoiceDifficultyPanel)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.RemovePastPanel(ENUM.GamePanelType.ExploreChoiceDifficulty); // 移除
            removeExploreChoiceDifficultyPanel = false;
        }

        foreach (GameObject obj in m_FieldAreaObjList)
        {
            obj.GetComponent<FieldArea_OneSlot>().PlaySpine();
        }
    }

    public void SetSelectDifficulty()
    {
        isSelectDifficulty = true;
    }

    private void CreateFieldExploreObjAndSetInfo()
    {
        int index = 0; // 第幾個探索元素
        GameObject fieldAreaItem = null;
        // Clears slots and pages from any earlier build so that repeated calls do not add
        // duplicates.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(FIELD_AREA_OBJ_TAG, m_FieldAreaObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(FIELD_AREA_LAYOUT_OBJ_TAG, m_FieldAreaLayoutObjList);

        // Iterates the master data keys in dictionary order; index counts slots so that every
        // third slot starts a new page object, parented beside the layout template.
        foreach (string eachMapKey in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().explore_data.data_Dict.Keys)
        {
            if (index % MAX_FIELD_AREA_AMOUNT_IN_ONE_GROUP == 0)
            {
                fieldAreaItem = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(FIELD_AREA_LAYOUT_OBJ_TAG, fieldAreaLayoutObj, m_FieldAreaLayoutObjList);
                fieldAreaItem.transform.SetParent(fieldAreaLayoutObj.transform.parent);
                fieldAreaItem.SetActive(true);
            }
            GameObject fieldAreaObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(FIELD_AREA_OBJ_TAG, this.fieldAreaObj, m_FieldAreaObjList);
            fieldAreaObj.transform.SetParent(fieldAreaItem.transform);
            fieldAreaObj.SetActive(true);
            // Slots receive their 1-based position as a string rather than the dictionary key, so
            // the first area gets "1".
            fieldAreaObj.GetComponent<FieldArea_OneSlot>().SetInfo((index + 1).ToString());
            index++;
        }
    }
}
