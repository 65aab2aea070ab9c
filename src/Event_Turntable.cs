/*
 * Drives an event turntable panel. It fills the reward slots and button labels from the turntable
 * data held by GameAPI, and sends a lottery request when a spin button is pressed and the player
 * has enough quartz. It then plays one animated spin per returned result: OnTurntableLottery
 * starts StartShow, which builds a DOTween sequence for the current result and, from its last
 * callback, calls itself for the next result until the list runs out, after which showReward shows
 * everything won. isShowEnd is the shared gate: it is false during a show, which leaves only the
 * skip button working, and true again once showReward runs. Initial must run before any spin,
 * since it sets eventId and the slot contents.
 */
using DG.Tweening;
using ElneRo;
using Spine;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

// 轉盤
public class Event_Turntable : MonoBehaviour, IReset, IInitial
{
    public GameObject winOneSlot_obj;
    public GameObject[] roulettes_Btn;
    public GameObject skip_btn;
    public GameObject reward_btn;
    public GameObject iap_btn;
    public GameObject info_btn;
    public Item_OneSlot2[] rewards;
    public SkeletonGraphic spine_Skeleton;
    public GameObject roulette_Obj;
    public ParticleSystem playing_Particle;
    public Transform taiChiBall_Transform;
    public ParticleSystem startball_Particle;
    public GameObject lightBall_Obj;
    public ParticleSystem paper_Paritcle;
    public GameObject maskLight_Obj;
    public GameObject rewardList_Obj;
    /// <summary>
    /// Set by Initial so that the first ChangeIndex call after it leaves the sibling order alone.
    /// </summary>
    private bool isFirstRotate = false;
    public Text topTime_Text;
    public Text turnTableName_Text;
    public Text bigWinTitle_Text;

    private string eventId;
    /// <summary>
    /// Sequence of the round now playing; it is replaced on every round, so skip only completes the
    /// current one.
    /// </summary>
    private Sequence startSequence;
    /// <summary>
    /// Index into the current result array for the round being shown; it advances after each round
    /// and goes back to 0 when the show ends or is skipped.
    /// </summary>
    private int nowIndex;
    /// <summary>
    /// Rotation offset per result index, 30 degrees apart for twelve slots; a result of 3 adds -90
    /// on top of the full turns in StartShow.
    /// </summary>
    private int[] rotateangle = new int[] { 0, -30, -60, -90, -120, -150, -180, -210, -240, -270, -300, -330 };
    private readonly string WIN_ITEM_TAG = "WIN_ITEM_TAG";
    /// <summary>
    /// Pooled award rows spawned by PopulateBigWin, which despawns them before each refill.
    /// </summary>
    private List<GameObject> winList = new List<GameObject>();
    /// <summary>
    /// True when no spin show is running; OnTurntableLottery clears it, and the end of the last
    /// round or a skip sets it again.
    /// </summary>
    private bool isShowEnd = true;

    public void Reset()
    {
        // Clearing the asset lets Initial load the character skeleton afresh.
        spine_Skeleton.skeletonDataAsset = null;
        foreach (var reward in rewards)
            reward.Reset();
    }

    private void CalculateData(params object[] data)
    {
        // Only the second element of the Initial arguments is read, as the event id, so data needs
        // at least two entries.
        eventId = Utility.LoadString(data[1]);
    }

    public void Initial(params object[] data)
    {
        // Order matters: eventId must be set before the award list request below, and the slots
        // are refilled only after being reset.
        Reset();
        CalculateData(data);
        SetTurnTable();

        lightBall_Obj.SetActive(false);
        // The highlight frame starts fully transparent; StartShow flashes it on the winning slot.
        maskLight_Obj.GetComponent<Image>("Frame_Image").color = new Color(1, 1, 1, 0);
        // The skeleton is shown only after the asynchronous load completes, and it starts in a
        // looping idle animation.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine("138", spine_Skeleton, false, () =>
        {
            spine_Skeleton.Initialize(true);
            spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
            spine_Skeleton.gameObject.SetActive(true);
        });
        // Endless linear spin of one full turn every 5 seconds, added to the current local
        // rotation.
        taiChiBall_Transform.DORotate(new Vector3(0, 0, -360), 5, DG.Tweening.RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1);
        isFirstRotate = true;

        skip_btn.SetActive(false);
        MonoBehaviourSingleton<GameAPI>.Instance.Event_List_Of_Awards(eventId, OnEventListAwards);

        // Only the first three spin buttons are labelled, each with its draw count and its cost of
        // count times need_quartz; for example, 10 draws at 150 quartz each shows 1500.
        for (int i = 0; i < 3; i++)
        {
            roulettes_Btn[i].GetComponent<Text>("Btn_Text").text = Localization.GetString("041000041", MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().frequency[i]);
            roulettes_Btn[i].GetComponent<TextPic>("Message_Text").text = Localization.GetString("041000042", MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().frequency[i] * MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().need_quartz);
        }
    }

    private void Start()
    {
        bigWinTitle_Text.text = Localization.GetString("041000043");
        skip_btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("041000044");
        // Every button shares one click handler, which tells them apart by comparing the clicked
        // object.
        EventListener.Get(roulettes_Btn[0]).onClick = OnClickFunction;
        EventListener.Get(roulettes_Btn[1]).onClick = OnClickFunction;
        EventListener.Get(roulettes_Btn[2]).onClick = OnClickFunction;
        EventListener.Get(iap_btn).onClick = OnClickFunction;
        EventListener.Get(skip_btn).onClick = OnClickFunction;
        EventListener.Get(reward_btn).onClick = OnClickFunction;
        EventListener.Get(info_btn).onClick = OnClickFunction;
    }

    private void Update()
    {
        // Polled every frame so the countdown text stays current and expiry is caught as soon as
        // it happens.
        CheckTimeLeft();
    }

    /// <summary>
    /// Plays one round of the show for ans[nowIndex], then chains the next round by calling itself
    /// from the sequence's last callback. Fast mode, used when more than one result came back,
    /// spins one extra turn in 1 second; otherwise the wheel spins eight turns in 6 seconds.
    /// </summary>
    public void StartShow(int[] ans, bool fastmode)
    {
        int times = ans.Length;
        // For result 3, fast mode adds -360 + -90 = -450 degrees and normal mode adds -2880 + -90
        // = -2970.
        int toAngle = fastmode ? -360 : -2880;
        int Duration = fastmode ? 1 : 6;
        skip_btn.SetActive(true);
        startSequence = DOTween.Sequence();
        startSequence.PrependCallback(() =>
        {
            // Removing the handler before adding it keeps it attached only once, even when rounds
            // repeat.
            spine_Skeleton.AnimationState.Complete -= OnAnimationComplete;
            spine_Skeleton.AnimationState.Complete += OnAnimationComplete;
            spine_Skeleton.AnimationState.SetAnimation(0, "attack", false);
            startball_Particle.Play();
        })
        .AppendInterval(0.9f)
        .AppendCallback(() =>
        {
            // After the 0.9-second attack wait, the first ChangeIndex of a round swaps the draw
            // order, unless this is the first round since Initial.
            ChangeIndex(isFirstRotate);
            lightBall_Obj.SetActive(true);
            playing_Particle.Play();
        })
        .Append(roulette_Obj.transform.DORotate(new Vector3(0, 0, toAngle + rotateangle[ans[nowIndex]]), Duration, DG.Tweening.RotateMode.LocalAxisAdd).SetEase(Ease.OutCubic))
        .AppendCallback(() =>
        {
            // The rotation target above reads ans[nowIndex] when the sequence is built, while this
            // callback reads it when it runs; both refer to the same round because nowIndex only
            // advances in the last callback.
            maskLight_Obj.transform.localPosition = rewards[ans[nowIndex]].transform.localPosition;
        })
        .Append(maskLight_Obj.GetComponent<Image>("Frame_Image").DOColor(new Color(1, 1, 1, 1), 0.1f))
        .Append(maskLight_Obj.GetComponent<Image>("Frame_Image").DOColor(new Color(1, 1, 1, 0), 0.1f))
        .AppendCallback(() =>
         {
             // Second swap of the round, restoring the order that the first swap changed.
             ChangeIndex(isFirstRotate);
             paper_Paritcle.Play();
             playing_Particle.Stop();
             spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
         })
        .AppendCallback(() =>
        {
            // On the last result the show ends and the rewards are shown; otherwise the next round
            // starts. With three results, for example, rounds 0, 1 and 2 run before showReward.
            if (nowIndex == times - 1)
            {
                nowIndex = 0;
                isShowEnd = true;
                skip_btn.SetActive(false);
                showReward();
            }
            else
            {
                nowIndex++;
                StartShow(ans, fastmode);
            }
        });
    }

    /// <summary>
    /// Swaps the sibling positions of the reward list and the wheel, which changes which of them
    /// Unity UI draws on top; when isFirst is true it only clears isFirstRotate. Across a show this
    /// gives one swap in the first round after Initial and two swaps in every later round.
    /// </summary>
    private void ChangeIndex(bool isFirst)
    {
        if (!isFirst)
        {
            var listIndex = rewardList_Obj.transform.GetSiblingIndex();
            var rouletteIndex = roulette_Obj.transform.GetSiblingIndex();
            rewardList_Obj.transform.SetSiblingIndex(rouletteIndex);
            roulette_Obj.transform.SetSiblingIndex(listIndex);
        }
        isFirstRotate = false;
    }

    /// <summary>
    /// When the attack animation finishes, the character loops walk and the handler detaches, so
    /// later completions are ignored until StartShow attaches it again.
    /// </summary>
    private void OnAnimationComplete(TrackEntry entry)
    {
        switch (entry.Animation.name)
        {
            case "attack":
                spine_Skeleton.AnimationState.SetAnimation(0, "walk", true);
                spine_Skeleton.AnimationState.Complete -= OnAnimationComplete;
                break;
        }
    }

    /// <summary>
    /// Spin, reward, info and IAP buttons respond only while isShowEnd is true; skip responds only
    /// while it is false.
    /// </summary>
    private void OnClickFunction(GameObject btn)
    {
        if (btn == roulettes_Btn[0] && isShowEnd)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // A spin costs frequency times need_quartz. With enough quartz the lottery request
            // goes out; otherwise a message offering to buy quartz appears.
            if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz() >= MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().frequency[0] * MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().need_quartz)
                MonoBehaviourSingleton<GameAPI>.Instance.Event_Turntable_Lottery(eventId, MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().frequency[0], OnTurntableLottery);
            else
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
        }
        else if (btn == roulettes_Btn[1] && isShowEnd)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz() >= MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().frequency[1] * MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().need_quartz)
                MonoBehaviourSingleton<GameAPI>.Instance.Event_Turntable_Lottery(eventId, MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().frequency[1], OnTurntableLottery);
            else
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
        }
        else if (btn == roulettes_Btn[2] && isShowEnd)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz() >= MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().frequency[2] * MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().need_quartz)
                MonoBehaviourSingleton<GameAPI>.Instance.Event_Turntable_Lottery(eventId, MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().frequency[2], OnTurntableLottery);
            else
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
        }
        else if (btn == skip_btn && !isShowEnd)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Complete(false) jumps the current sequence to its end without running its callbacks,
            // so the recursive call for the next round never happens.
            startSequence.Complete(false);
            skip_btn.SetActive(false);
            // Puts the reward list after the wheel so it draws on top, whatever swaps had already
            // happened.
            rewardList_Obj.transform.SetSiblingIndex(2);
            roulette_Obj.transform.SetSiblingIndex(1);
            playing_Particle.Stop();
            spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
            nowIndex = 0;
            isShowEnd = true;
            // All results are still shown, since showReward reads the whole lottery list and not
            // just the rounds already played.
            showReward();
        }
        else if (btn == reward_btn && isShowEnd)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.TurntableReward, eventId);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.TurntableReward);
        }
        else if (btn == info_btn && isShowEnd)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Help text is optional; with no activity_text or no help entry, the click does
            // nothing beyond the sound.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().activity_text != null && MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().activity_text.ContainsKey("help"))
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().activity_text["help"]);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
            }

        }
        else if (btn == iap_btn && isShowEnd)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, IAP_Main.Type.IAP);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.IAP);
        }
    }

    /// <summary>
    /// Does nothing until turntable data exists with a nonzero end time. Once time is out, the
    /// event panel's tabs are reset for this event; until then, the countdown text is updated.
    /// </summary>
    private void CheckTimeLeft()
    {
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data() != null && MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().activity_end_at != 0)
        {
            CLASS.TimeLeftInfo timeLeft = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().activity_end_at);
            if (timeLeft.timeOut)
            {
                string eventId = this.eventId;
                (MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main)).ResetTabs(false, eventId);
            }
            else
                topTime_Text.text = string.Format(Localization.GetString("041000001"), timeLeft.displayString);
        }
    }

    /// <summary>
    /// Fills each reward slot from the reward_list entry at the same index, so reward_list must
    /// hold at least as many entries as rewards. Random equipment boxes and wish boxes show
    /// quantity 1 with their level, other items show their quantity, and both get long-press
    /// detail. Currency slots get no long-press, and any other reward type leaves the slot as Reset
    /// left it.
    /// </summary>
    private void SetTurnTable()
    {
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data() != null)
        {
            turnTableName_Text.text = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().activity_text["title"];
            for (int i = 0; i < rewards.Length; i++)
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().reward_list[i].reward_type == (int)ENUM.ItemOneSlotType.Item)
                {
                    if (MonoBehaviourSingleton<DataManager>.Instance.GetItemType(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().reward_list[i].reward_id) == (int)ENUM.ItemType.EquipmentRandomBox || MonoBehaviourSingleton<DataManager>.Instance.GetItemType(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().reward_list[i].reward_id) == (int)ENUM.ItemType.WishBox)
                        rewards[i].GetComponent<Item_OneSlot2>().SetInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().reward_list[i].reward_id, 1, MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().reward_list[i].reward_lv).EnableLongPressShowItemDetail();
                    else
                        rewards[i].GetComponent<Item_OneSlot2>().SetInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().reward_list[i].reward_id, MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().reward_list[i].quantity).EnableLongPressShowItemDetail();
                }
                else if (MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().reward_list[i].reward_type == (int)ENUM.ItemOneSlotType.Currency)
                {
                    rewards[i].GetComponent<Item_OneSlot2>().SetInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().reward_list[i].reward_id, MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().reward_list[i].quantity, ENUM.ItemOneSlotType.Currency);
                }
        }
    }

    /// <summary>
    /// On success, more than one result selects fast mode, and the back action is locked and the
    /// panel marked busy before the show starts. On failure nothing changes.
    /// </summary>
    private void OnTurntableLottery(bool isSuccess, int errorCode, object mObj)
    {
        if (isSuccess)
        {
            bool isFastMode = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Turntable_Lottery().lottery_list.Length > 1 ? true : false;
            Member_Top topScript = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Top>(ENUM.GamePanelType.Event, ENUM.PanelType.Top);
            topScript.CanBack = false;
            Event_Main mainscript = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main);
            mainscript.turntableisPlaying = true;
            isShowEnd = false;
            StartShow(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Turntable_Lottery().lottery_list, isFastMode);
        }
    }

    /// <summary>
    /// Converts each result index into its reward_list entry, keeping draw order and duplicates, so
    /// drawing the same slot twice lists it twice. It then shows all the entries together and
    /// releases the back action and busy flag set by OnTurntableLottery.
    /// </summary>
    private void showReward()
    {
        CLASS.ItemInfo[] iteminfo = new CLASS.ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Turntable_Lottery().lottery_list.Length];
        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Turntable_Lottery().lottery_list.Length; i++)
        {
            APIClass.Event_Get_Turntable_Data.Reward_List data = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_Data().reward_list[MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Turntable_Lottery().lottery_list[i]];
            iteminfo[i] = new CLASS.ItemInfo(data.reward_id, (ENUM.ItemOneSlotType)data.reward_type, data.quantity, data.reward_lv);
        }
        MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(iteminfo);
        Member_Top topScript = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Top>(ENUM.GamePanelType.Event, ENUM.PanelType.Top);
        topScript.CanBack = true;
        Event_Main mainscript = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main);
        mainscript.turntableisPlaying = false;
    }

    /// <summary>
    /// Rebuilds the award rows: previous rows go back to the pool, then one row per award shows its
    /// server number followed by the nickname.
    /// </summary>
    private void PopulateBigWin()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(WIN_ITEM_TAG, winList);
        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_List_Of_Awards().awards_list.Length; i++)
        {
            GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(WIN_ITEM_TAG, winOneSlot_obj, winList);
            obj.GetComponent<Text>().text = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_List_Of_Awards().awards_list[i].server_number + MonoBehaviourSingleton<DataManager>.Instance.GetNickName(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_List_Of_Awards().awards_list[i].nickname);
            obj.SetActive(true);
        }
    }

    private void OnEventListAwards(bool isSuccess, int errorCode, object mObj)
    {
        if (isSuccess)
        {
        }
    }
}
