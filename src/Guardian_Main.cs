/*
 * Shows the player's guardians as a list of slots, animates the guardian in use, and totals the
 * stats of all guardians. In() asks the server for the player's guardian data. On success,
 * OnPlayer_Guardian queues asset loads and, once preloading finishes, PopulateGuardian builds the
 * panel: it clears pooled slots, re-sorts the cached dictionary, spawns one slot per guardian,
 * loads the in-use guardian's figure and rebuilds the stat list. Slot callbacks for selecting and
 * unlocking edit the cached data and run PopulateGuardian again with firstIn false, so base.In()
 * runs only on the first build.
 */
using DG.Tweening;
using Ionic.Zlib;
using ElneRo;
using Spine;
using Spine.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Guardian_Main : GamePanel
{
    public SkeletonGraphic guardian_Skeleton;
    public Text name_Text;
    public Text total_Text;
    public RawImage name_RawImage;

    public GameObject guardian_Obj;
    public GameObject spine_Obj;

    public Transform stat_Transform;
    public Transform stat_Touch_Transform;
    public GameObject[] stat_Objs;

    public Transform guardianGrid_Transform;
    List<GameObject> m_GuardianObjList = new List<GameObject>();

    private const string OBJ_NAME = "Guardian_Main_Guardian_Obj";

    bool m_IsScrollOpened = false;
    /// <summary>
    /// Null until the first successful server response; every populate and slot callback depends on
    /// it.
    /// </summary>
    APIClass.Player_Guardian m_PlayerGuardian;

    Sequence m_Sequence = null;

    /// <summary>
    /// Written by SetSpine and read by ShowSpine, which may run later as the spine-load callback.
    /// </summary>
    bool findUsingGuardian = false;
    /// <summary>
    /// The panel is not shown here; base.In() runs only after the data arrives and assets preload.
    /// Scaling the stat touch catcher to zero keeps it from taking taps while the stat list is
    /// closed.
    /// </summary>
    public override void In()
    {
        total_Text.text = Localization.GetString("038000004");

        MonoBehaviourSingleton<GameAPI>.Instance.Player_Guardian(OnPlayer_Guardian, true, null);

        stat_Touch_Transform.localScale = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Replays the fade-in on regaining focus, which restores the figure that OnLevel hid before
    /// opening its popup.
    /// </summary>
    public override void OnFocus()
    {
        ShowSpine();
    }

    /// <summary>
    /// Also called directly by PopulateGuardian on rebuilds. The stat flag can be cleared because
    /// Reset has already closed the stat list.
    /// </summary>
    protected override void OnIn()
    {
        m_IsScrollOpened = true;
        m_IsStatOpened = false;
    }

    /// <summary>
    /// Clearing the skeleton asset and name texture makes the next entry load them afresh.
    /// </summary>
    protected override void OnOut()
    {
        Reset();
        guardian_Skeleton.skeletonDataAsset = null;
        name_RawImage.texture = null;
    }

    /// <summary>
    /// All three buttons share OnClick, which tells them apart by the sender. The stat list starts
    /// fully transparent.
    /// </summary>
    private void Start()
    {

        EventListener.Get(stat_Btn).onClick = OnClick;
        EventListener.Get(touch_Btn).onClick = OnClick;
        EventListener.Get(helpBtnObj).onClick = OnClick;

        Utility.SetAlpha(stat_Transform, 0f);

        Utility.GetComponent<Text>(stat_Btn, "Title_Text").text = Localization.GetString("038000046");

        empty_Text.text = Localization.GetString("038000045");

    }

    private void OnScroll(Vector2 value)
    {

    }

    /// <summary>
    /// Order matters: old slots are despawned before new ones spawn, and sorting comes first so
    /// slots appear in sorted order.
    /// </summary>
    void PopulateGuardian(bool firstIn = true)
    {
        Reset();

        SortGuardian();

        foreach (string id in m_PlayerGuardian.guardian_data.data_Dict.Keys)
        {

            PopulateOneSlot(id);
        }

        SetSpine();

        SetStat();

        if (firstIn)
            base.In();
        else
            OnIn();
    }

    /// <summary>
    /// Orders guardians as follows: in use first, then unlocked, then unlockable, then by
    /// Utility.LoadInt of the id, ascending. Example: "3" in use, "2" unlocked, "1" locked but
    /// unlockable gives 3, 2, 1.
    /// </summary>
    void SortGuardian()
    {
        var sortedGuardian = from data in m_PlayerGuardian.guardian_data.data_Dict
                             orderby ((APIClass.Player_Guardian.Guardian_Data)data.Value).guardian_using descending,
                             ((APIClass.Player_Guardian.Guardian_Data)data.Value).guardian_unlock descending,
                             ((APIClass.Player_Guardian.Guardian_Data)data.Value).guardian_can_unlock descending,
                             Utility.LoadInt(data.Key)
                             select data;

        // Slot order then follows the enumeration order of this rebuilt dictionary.
        m_PlayerGuardian.guardian_data.data_Dict = sortedGuardian.ToDictionary(x => x.Key, x => x.Value);

    }

    /// <summary>
    /// True when the guardian is unlocked, below the level cap, and the player holds enough of the
    /// three improver items and enough gold for the next level's cost row. At the cap it reads the
    /// current level's row instead. Example with cap 10: level 4 reads row "5"; level 10 reads row
    /// "10", and the final level check (10 &lt; 10) makes the result false.
    /// </summary>
    bool checkRed(string id)
    {
        bool is_red = false;

        APIClass.Master_Data_Seldom.Guardian_Lv_Data get_cost_table = new APIClass.Master_Data_Seldom.Guardian_Lv_Data();
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.GetData(id).guardian_lv + 1 > MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.guardian_level_max)
            get_cost_table = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().guardian_lv_data.GetData((MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.GetData(id).guardian_lv).ToString());
        else
            get_cost_table = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().guardian_lv_data.GetData((MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.GetData(id).guardian_lv + 1).ToString());

        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.GetData(id).guardian_unlock == 1 && 
            MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("glv_improver_1") >= get_cost_table.material_1 &&
            MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("glv_improver_2") >= get_cost_table.material_2 &&
            MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("glv_improver_3") >= get_cost_table.material_3 &&
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold >= get_cost_table.cost_gold &&
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.GetData(id).guardian_lv < MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.guardian_level_max)
            is_red = true;

        return is_red;
    }
    /// <summary>
    /// Slots come from the pool, so the callbacks are reassigned on every spawn. Setting
    /// control.name renames the GameObject to the id.
    /// </summary>
    void PopulateOneSlot(string id)
    {
        GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(OBJ_NAME, guardian_Obj, m_GuardianObjList);
        Guardian_OneSlot control = obj.GetComponent<Guardian_OneSlot>();
        control.SetInfo(id, m_PlayerGuardian.guardian_data.GetData(id), checkRed(id));
        control.name = id;

        control.onSelected = OnSelected;
        control.onUnlocked = OnUnlocked;
        control.onLevel = OnLevel;

        control.gameObject.SetActive(true);
    }

    /// <summary>
    /// Updates the existing slots in place without re-sorting or respawning, recomputing each
    /// slot's red-dot flag from current items and gold.
    /// </summary>
    public void RefreshOneSlot()
    {
        foreach (GameObject obj in m_GuardianObjList)
        {
            obj.GetComponent<Guardian_OneSlot>().SetInfo(obj.GetComponent<Guardian_OneSlot>().Guardian_ID, m_PlayerGuardian.guardian_data.GetData(obj.GetComponent<Guardian_OneSlot>().Guardian_ID), checkRed(obj.GetComponent<Guardian_OneSlot>().Guardian_ID));
        }

    }

    /// <summary>
    /// For each guardian flagged as in use, the name and figure are made transparent first. The
    /// name image and spine then load asynchronously, and ShowSpine runs once the spine is ready.
    /// If none is in use, spine_Obj is turned off.
    /// </summary>
    void SetSpine()
    {
        findUsingGuardian = false;
        foreach (string id in m_PlayerGuardian.guardian_data.data_Dict.Keys)
        {
            if (m_PlayerGuardian.guardian_data.GetData(id).guardian_using == 1)
            {
                name_Text.color = new Color(1f, 1f, 1f, 0f);
                name_RawImage.color = new Color(1f, 1f, 1f, 0f);
                guardian_Skeleton.color = new Color(0f, 0f, 0f, 0f);

                MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadGuardianName(id.ToString(), name_RawImage,false, delegate () { name_RawImage.SetNativeSize(); });
                MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadGuardianSpine(id, guardian_Skeleton, false, ShowSpine);

                findUsingGuardian = true;
            }
        }

        if (!findUsingGuardian)
            spine_Obj.SetActive(false);
        else
            spine_Obj.SetActive(true);


    }

    /// <summary>
    /// Without a guardian in use, shows the empty text and stops. Otherwise it restarts the
    /// skeleton and loops "idle" on track 0 and "fx_A" on track 2. It then fades the name and
    /// figure from alpha 0 to 1 over 0.25 s; the skeleton tint also goes from black to white.
    /// </summary>
    void ShowSpine()
    {
        if (findUsingGuardian)
        {
            name_RawImage.gameObject.SetActive(true);
            guardian_Skeleton.gameObject.SetActive(true);
            empty_Text.gameObject.SetActive(false);
        }
        else
        {
            name_RawImage.gameObject.SetActive(false);
            guardian_Skeleton.gameObject.SetActive(false);
            empty_Text.gameObject.SetActive(true);
            return;
        }

        guardian_Skeleton.Initialize(true);
        guardian_Skeleton.AnimationState.SetAnimation(0, "idle", true);
        guardian_Skeleton.AnimationState.SetAnimation(2, "fx_A", true);

        float alpha = 0f;

        Sequence seq = DOTween.Sequence();
        seq.Append(DOTween.To(() => alpha, x => alpha = x, 1, 0.25f).OnUpdate(delegate () {
            name_Text.color = new Color(1f, 1f, 1f, alpha);
            name_RawImage.color = new Color(1f, 1f, 1f, alpha);
            guardian_Skeleton.color = new Color(1f, 1f, 1f, alpha);
        }));
    }

    /// <summary>
    /// Uses the same transparent colours as SetSpine; OnFocus brings them back later.
    /// </summary>
    void HideSpine()
    {

        name_Text.color = new Color(1f, 1f, 1f, 0f);
        name_RawImage.color = new Color(1f, 1f, 1f, 0f);
        guardian_Skeleton.color = new Color(0f, 0f, 0f, 0f);
    }

    /// <summary>
    /// Schedules itself again: it waits a random 2–5 s, plays "eye" once on track 1, then repeats.
    /// Killing the previous sequence keeps only one chain running.
    /// </summary>
    void SpineAnimation()
    {
        if (m_Sequence != null)
        {
            m_Sequence.Kill();
        }
        m_Sequence = DOTween.Sequence();
        m_Sequence.AppendInterval(UnityEngine.Random.Range(2f, 5f)).AppendCallback(() =>
        {
            guardian_Skeleton.AnimationState.SetAnimation(1, "eye", false);
            SpineAnimation();
        });
    }

    bool m_IsStatOpened = false;
    public GameObject stat_Btn;
    public GameObject touch_Btn;
    /// <summary>
    /// Scaling the touch catcher to 1 lets a tap outside the list close it through touch_Btn.
    /// </summary>
    void ShowStat()
    {
        m_IsStatOpened = true;
        stat_Touch_Transform.localScale = new Vector3(1f, 1f, 1f);

        float alpha = 0f;

        Sequence seq = DOTween.Sequence();
        seq.Append(DOTween.To(() => alpha, x => alpha = x, 1, 0.25f).OnUpdate(delegate () {
            Utility.SetAlpha(stat_Transform, alpha);
        }));
    }

    /// <summary>
    /// The fade always starts from alpha 1, so hiding during a fade-in jumps the list to full
    /// opacity first.
    /// </summary>
    void HideStat()
    {
        m_IsStatOpened = false;
        stat_Touch_Transform.localScale = new Vector3(0, 0, 0);

        float alpha = 1f;

        Sequence seq = DOTween.Sequence();
        seq.Append(DOTween.To(() => alpha, x => alpha = x, 0, 0.25f).OnUpdate(delegate () {
            Utility.SetAlpha(stat_Transform, alpha);
        }));
    }


    public GameObject plusValue_Obj;


    /// <summary>
    /// Pool key for the stat rows held in plusValueList.
    /// </summary>
    const string GUARDIANPLUSVALUE = "GuardianPlusValue";
    List<GameObject> plusValueList = new List<GameObject>();

    public GameObject statBackground_Obj;
    public GameObject statSubBackground_Obj;
    public GameObject statScrollRect_Obj;
    public GameObject statGrid_Obj;

    public Text empty_Text;

    public GameObject helpBtnObj;

    public Image white_Image;

    /// <summary>
    /// DataManager recomputes each guardian's stats before RefreshStat sums them.
    /// </summary>
    void SetStat()
    {
        MonoBehaviourSingleton<DataManager>.Instance.SetGuardianStat();

        RefreshStat();
    }

    /// <summary>
    /// Adds up every non-zero value per stat type across all guardians and spawns one row per type.
    /// Example: guardian A has Attack 10 and guardian B has Attack 5 and HP 0; this gives one row,
    /// Attack 15, and no HP row. It then resizes the panels from the grid height: a 200 grid gives
    /// 220 for the sub-background, 200 for the scroll rect and 320 for the background.
    /// </summary>
    public void RefreshStat()
    {
        Dictionary<int, float> totalStat = new Dictionary<int, float>();

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(GUARDIANPLUSVALUE, plusValueList);
        foreach (string key in MonoBehaviourSingleton<DataManager>.Instance.GuardianStatDict.Keys)
        {
            foreach (ENUM.StatType type in MonoBehaviourSingleton<DataManager>.Instance.GuardianStatDict[key].Keys)
            {
                if (MonoBehaviourSingleton<DataManager>.Instance.GuardianStatDict[key][type] != 0f)
                {
                    if (!totalStat.ContainsKey((int)type))
                        totalStat.Add((int)type, MonoBehaviourSingleton<DataManager>.Instance.GuardianStatDict[key][type]);
                    else
                        totalStat[(int)type] += MonoBehaviourSingleton<DataManager>.Instance.GuardianStatDict[key][type];
                }
            }
        }

        foreach (KeyValuePair<int, float> pair in totalStat)
        {
            GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(GUARDIANPLUSVALUE, plusValue_Obj, plusValueList);
            obj.GetComponent<PlusvalueControl>().SetPlusValue(pair.Key, pair.Value);
            obj.SetActive(true);
        }

        // Without this forced rebuild, sizeDelta would still hold the height from before the rows
        // changed.
        LayoutRebuilder.ForceRebuildLayoutImmediate(statGrid_Obj.GetComponent<RectTransform>());

        float sizeY = statGrid_Obj.GetComponent<RectTransform>().sizeDelta.y;

        statSubBackground_Obj.GetComponent<RectTransform>().sizeDelta = new Vector2(statSubBackground_Obj.GetComponent<RectTransform>().sizeDelta.x, sizeY + 20);

        statScrollRect_Obj.GetComponent<RectTransform>().sizeDelta = new Vector2(statScrollRect_Obj.GetComponent<RectTransform>().sizeDelta.x, sizeY);

        statBackground_Obj.GetComponent<RectTransform>().sizeDelta = new Vector2(statBackground_Obj.GetComponent<RectTransform>().sizeDelta.x, sizeY + 120);

    }

    /// <summary>
    /// Closes the stat list only if it is open, so HideStat's fade does not run needlessly.
    /// </summary>
    void Reset()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(OBJ_NAME, m_GuardianObjList);
        guardian_Skeleton.color = new Color(0f, 0f, 0f, 0f);

        if (m_IsStatOpened)
        {
            HideStat();
        }
    }
    /// <summary>
    /// On failure nothing happens and the panel is never shown. Name assets are queued for every
    /// guardian, but spines only for guardians that are unlocked or unlockable. Preload then calls
    /// PopulateGuardian with firstIn true.
    /// </summary>
    void OnPlayer_Guardian(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            m_PlayerGuardian = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian();

            foreach (string id in m_PlayerGuardian.guardian_data.data_Dict.Keys)
            {
                MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadGuardian(id, null);
                if (m_PlayerGuardian.guardian_data.GetData(id).guardian_unlock == 1 || m_PlayerGuardian.guardian_data.GetData(id).guardian_can_unlock == 1)
                    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadGuardianSpine(id, null);
            }
            MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(delegate () { PopulateGuardian(); }, true);

        }
    }

    /// <summary>
    /// Marks only the chosen guardian as in use in the cached data. The rebuild re-sorts, so that
    /// guardian moves to the top and its figure loads.
    /// </summary>
    void OnSelected(string id)
    {
        foreach(string key in m_PlayerGuardian.guardian_data.data_Dict.Keys)
        {
            m_PlayerGuardian.guardian_data.GetData(key).guardian_using = (key == id) ? 1 : 0;
        }
        PopulateGuardian(false);
    }

    /// <summary>
    /// Sets the unlock flag for the matching id only, then rebuilds so the slot moves up in the
    /// sort.
    /// </summary>
    void OnUnlocked(string id)
    {
        foreach (string key in m_PlayerGuardian.guardian_data.data_Dict.Keys)
        {
            if (key == id)
            {
                m_PlayerGuardian.guardian_data.GetData(key).guardian_unlock = 1;
            }
        }

        PopulateGuardian(false);
    }

    /// <summary>
    /// Hides the figure before the level popup covers the panel; OnFocus shows it again afterwards.
    /// </summary>
    void OnLevel(string id, APIClass.Player_Guardian.Guardian_Data data)
    {
        HideSpine();
        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Guardian, new object[] { id, data });
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Guardian);
    }

    /// <summary>
    /// The white overlay fades in over 1 s, the new-guardian popup opens at full white, and the
    /// overlay then fades out over 5.5 s.
    /// </summary>
    public void turnToGetPage(string unit_ID)
    {

        Sequence seq = DOTween.Sequence();


        seq.Append(white_Image.DOColor(new Color(1, 1, 1, 1), 1)).AppendCallback(() => {
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.GetNewGuardian, new object[] { unit_ID });
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.GetNewGuardian);
        });
        seq.Append(white_Image.DOColor(new Color(1, 1, 1, 0), 5.5f));

    }

    /// <summary>
    /// The touch catcher closes the stat list without a sound; the stat button toggles it.
    /// </summary>
    void OnClick(GameObject obj)
    {
        if (obj == stat_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(ENUM.Sound_Effect_list.sys_ui_con02.ToString());
            if (m_IsStatOpened)
                HideStat();
            else
                ShowStat();
        }
        else if (obj == touch_Btn)
        {
            HideStat();
        }
        else if (obj == helpBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(ENUM.Sound_Effect_list.sys_ui_con02.ToString());
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, new object[] { "038000010" });
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
    }
}
