/*
 * Plays back the results of a cave sweep. When the popup opens, it spawns one pooled slot per
 * entry in the sweep's receive list and fills each slot with its reward items. After each entry
 * beyond the first, the content scrolls up by one slot height; at the end a pooled completion
 * banner appears with a looping rotating light. A vertical slider mirrors the scroll view in both
 * directions. While playback runs, the confirm button's handler is detached, and a tap on the
 * scroll view zeroes the delays so the remaining entries appear at once. Confirm requests the
 * current cave state with the Cave main panel's OnCaveCurrent as callback, then closes the popup;
 * closing despawns all pooled objects.
 */
using UnityEngine;
using System.Collections;
using ElneRo;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class Popup_CaveSweepResult : GamePanel
{
    public UnityEngine.GameObject confirmBtnObj;
    public UnityEngine.RectTransform contentRectTransform;
    public UnityEngine.GameObject sweepOneSlotObj;
    public UnityEngine.GameObject sweepCompleteObj;
    public Text titleText;
    public ScrollRect sweepScrollRect;
    public Slider slider;

    /// <summary>
    /// Pool tags; each one pairs with one of the lists below, and Reset hands those lists back to
    /// PoolManager.
    /// </summary>
    private readonly string SWEEP_ONE_SLOT_OBJ_TAG = "SWEEP_ONE_SLOT_OBJ_TAG";
    private readonly string SWEEP_DROP_ITEM_OBJ_TAG = "SWEEP_DROP_ITEM_OBJ_TAG";
    private readonly string SWEEP_COMPLETE_TAG = "SWEEP_COMPLETE_TAG";

    private List<GameObject> m_SweepObjList = new List<GameObject>();
    private List<GameObject> m_DropItemObjList = new List<GameObject>();
    private List<GameObject> m_SweepCompleteObjList = new List<GameObject>();

    private int tryToSweepCount = 0;
    private bool ignoreBtnClick = false;

    /// <summary>
    /// Wait between showing a slot's title and its drop items. Reset sets it to 0.25 s, and a tap
    /// on the scroll view drops it to 0.
    /// </summary>
    private float timeGapOfSweepTitleAndSweepDropItem = 0f;
    /// <summary>
    /// Duration of the upward content tween per slot: 0.5 s after Reset, 0 after a tap on the
    /// scroll view.
    /// </summary>
    private float timeOfSlotMoveDelay;

    /// <summary>
    /// Zero means no position has been recorded yet. The first playback captures the content's
    /// starting position, and later playbacks restore it.
    /// </summary>
    private Vector3 defalutContentPos = Vector3.zero;

    // Use this for initialization
    void Awake()
    {
        SetUILocalizationLabel();
        RegisterBtnsEvent();

        Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("016000005");
        Utility.GetComponent<Text>(sweepCompleteObj, "Text").text = Localization.GetString("010000043");
    }

    void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("010000041");
    }

    /// <summary>
    /// Buttons whose handlers CloseBtn detaches and OpenBtn restores during playback. Only the
    /// confirm button is listed, so the scroll view stays clickable for skipping.
    /// </summary>
    private List<GameObject> btnObjList = new List<GameObject>();
    private void RegisterBtnsEvent()
    {
        EventListener.Get(sweepScrollRect.gameObject).onClick = OnClickFunction;
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
        btnObjList.Add(confirmBtnObj);
        // The scroll view and the slider drive each other. The value is inverted because
        // verticalNormalizedPosition is 1 at the top, so slider 0 means the top.
        sweepScrollRect.onValueChanged.AddListener((a) =>
        {
            ChangeScrollPos();
        });
        slider.onValueChanged.AddListener((a) =>
        {
            ChangeSliderPos();
        });
    }

    public void ChangeScrollPos()
    {
        // Example: scrolled to the top (1) gives slider 0; scrolled to the bottom (0) gives slider
        // 1.
        slider.value = 1 - sweepScrollRect.verticalNormalizedPosition;
    }

    public void ChangeSliderPos()
    {
        sweepScrollRect.verticalNormalizedPosition = 1 - slider.value;
    }

    public override void SetInfo(params object[] _data)
    {
        // Only the second data element is read, so _data needs at least two entries. The sweep
        // results themselves come from GameAPI's cave sweep data.
        tryToSweepCount = Utility.LoadInt(_data[1]);
    }

    public override void In()
    {
        base.In();
    }

    protected override void OnOut()
    {
        // Closing returns every spawned object to the pool, so the next opening starts empty.
        Reset();
    }

    protected override void OnIn()
    {
        // Playback is started before base.OnIn runs.
        PopulateSatgeSweepResult();
        base.OnIn();
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == sweepScrollRect.gameObject)
        {
            // Tapping during playback removes the remaining waits, so later slots appear and
            // scroll instantly. The next Reset restores the delays.
            timeGapOfSweepTitleAndSweepDropItem = 0f;
            timeOfSlotMoveDelay = 0f;
        }
        else if (clickedObj == confirmBtnObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Requests the cave state and closes the popup immediately, without waiting for the
            // response.
            GameAPI.Instance.Cave_Current(PanelManager.Instance.GetPanelScript<Cave_Main>(ENUM.GamePanelType.Cave, ENUM.PanelType.Main).OnCaveCurrent, true, null);
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CaveSweepResult);
        }

    }

    private void Reset()
    {
        PoolManager.Instance.DespawnList(SWEEP_ONE_SLOT_OBJ_TAG, m_SweepObjList);
        PoolManager.Instance.DespawnList(SWEEP_DROP_ITEM_OBJ_TAG, m_DropItemObjList);
        PoolManager.Instance.DespawnList(SWEEP_COMPLETE_TAG, m_SweepCompleteObjList);

        timeGapOfSweepTitleAndSweepDropItem = 0.25f;
        timeOfSlotMoveDelay = 0.5f;
        ignoreBtnClick = false;
    }

    private void PopulateSatgeSweepResult()
    {
        // Clears any leftover objects and restores the delays before a new playback. The slider
        // stays hidden until the completion callback shows it and reattaches the buttons.
        Reset();
        slider.gameObject.SetActive(false);
        StartCoroutine(PopulateSweepObj(delegate ()
        {
            slider.gameObject.SetActive(true);
            OpenBtn();
            DataManager.Instance.CheckShowTravelShopHint();
        }));
    }

    private void CloseBtn() {
        foreach (var it in btnObjList) {
            EventListener.Get(it).onClick = null;
        }
    }

    private void OpenBtn() {
        foreach (var it in btnObjList) {
            EventListener.Get(it).onClick = OnClickFunction;
        }
    }

    private IEnumerator PopulateSweepObj(UnityAction completeAction = null)
    {
        // The slot count sets the content height: one slot height per entry, plus one extra slot
        // height, plus the banner height. Example: 3 entries, slot height 200 and banner 150 give
        // 4*200+150 = 950.
        int sweepOneSlotCount = GameAPI.Instance.GetCave_Sweep().receive_list.Count;
        float sweepOneSlotHeight = sweepOneSlotObj.GetComponent<RectTransform>().sizeDelta.y;

        // Restores the recorded starting position, so a reopened popup does not keep the previous
        // run's scroll offset. On first use, the current position is kept and recorded.
        contentRectTransform.localPosition = defalutContentPos == Vector3.zero ? contentRectTransform.localPosition : defalutContentPos;
        defalutContentPos = contentRectTransform.localPosition;
        contentRectTransform.sizeDelta = new Vector2(0f, (sweepOneSlotCount + 1) * sweepOneSlotHeight + sweepCompleteObj.GetComponent<RectTransform>().sizeDelta.y);

        // Confirm stays unresponsive until the completion callback calls OpenBtn.
        CloseBtn();
        int index = 0;
        foreach (var key in GameAPI.Instance.GetCave_Sweep().receive_list.data_Dict.Keys)
        {
            GameObject newObj = PoolManager.Instance.SpawnInList(SWEEP_ONE_SLOT_OBJ_TAG, sweepOneSlotObj, m_SweepObjList);

            // The entry key is inserted into the localized title format.
            Utility.GetComponent<Text>(newObj, "Title/Text").text = string.Format(Localization.GetString("010000066"), key);
            // Drop items are spawned from the item template inside this slot's own scroll view,
            // and they are tracked in m_DropItemObjList for Reset.
            GameObject dropItemObj = newObj.transform.Find("ScrollView/Content/Item_Obj").gameObject;

            newObj.SetActive(true);
            yield return new WaitForSeconds(timeGapOfSweepTitleAndSweepDropItem);

            for (int i = 0; i < GameAPI.Instance.GetCave_Sweep().receive_list.GetData(key).reward_list.Length; i++)
            {
                var item = GameAPI.Instance.GetCave_Sweep().receive_list.GetData(key).reward_list[i];
                GameObject dropItem = PoolManager.Instance.SpawnInList(SWEEP_DROP_ITEM_OBJ_TAG, dropItemObj, m_DropItemObjList);
                dropItem.GetComponent<Item_OneSlot2>().SetInfo(item.reward_id, item.quantity, (ENUM.ItemOneSlotType)item.reward_type);
                dropItem.SetActive(true);
            }

            bool moveUpDone = false;
            // The first slot does not scroll. Each later slot moves the content up one slot
            // height, and the loop waits for that tween to finish before the next entry.
            if (index > 0)
            {
                contentRectTransform.DOLocalMoveY(contentRectTransform.transform.localPosition.y + sweepOneSlotHeight, timeOfSlotMoveDelay).onComplete = () =>
                {
                    moveUpDone = true;
                };
                yield return new WaitUntil(() => moveUpDone == true);
            }

            index++;
        }

        GameObject newObj2 = PoolManager.Instance.SpawnInList(SWEEP_COMPLETE_TAG, sweepCompleteObj, m_SweepCompleteObjList);

        DOTween.Kill(newObj2);
        newObj2.SetActive(true);
        // The light rotates to 180° over 3 seconds and repeats forever (-1 loops).
        newObj2.transform.Find("Light_Image").DOLocalRotate(new Vector3(0, 0, 180), 3f, RotateMode.Fast).SetLoops(-1);

        if (completeAction != null)
        {
            completeAction();
        }
    }

    /// <summary>
    /// Waits 1 second, then spawns the given loot into the template, tracking the items in the same
    /// list as the inline loop in PopulateSweepObj.
    /// </summary>
    IEnumerator PopulateDropItem(GameObject dropItemObj, APIClass.Player_Stage_Sweep.Stage_Loot[] playerSweep)
    {
        yield return new WaitForSeconds(1.0f);
        for (int i = 0; i < playerSweep.Length; i++)
        {
            GameObject newObj = PoolManager.Instance.SpawnInList(SWEEP_DROP_ITEM_OBJ_TAG, dropItemObj, m_DropItemObjList);
            newObj.GetComponent<Item_OneSlot2>().SetInfo(playerSweep[i].reward_id, playerSweep[i].quantity, (ENUM.ItemOneSlotType)playerSweep[i].reward_type);
            newObj.SetActive(true);
        }

    }

}
