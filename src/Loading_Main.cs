/*
 * Runs the loading screen shown between scenes. It displays a random character animation, rotating
 * tips and an animated loading bar, then fetches the data the next scene needs before handing off.
 * In loads the background, the character and preloaded assets. OnIn then chains the tip pop-in,
 * the character fade-in and the bar grow-in, and the bar's completion starts LoadAsset. LoadAsset
 * picks a branch by the active scene's name and fills a queue of steps that run one at a time,
 * each advancing the queue from its own completion callback. Several branches end with an exit
 * animation that fades everything out and then shows the target panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using ENUM;
using ElneRo;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class Loading_Main : GamePanel
{
    public GameObject tip_Obj;
    /// <summary>
    /// Parent object whose children are looked up by path: the character skeleton at
    /// "Character_Spine" and the bar at "Background/...".
    /// </summary>
    public GameObject loading_Obj;
    public RawImage background_rawImage;
    public Text titleText, tipText, loadingText;
    /// <summary>
    /// Pending loading steps shared by every branch. Nothing here runs until NextQueue or
    /// NextQueueNormal dequeues it, so each step must trigger the next from its own completion.
    /// </summary>
    private Queue<CLASS.QueueInfo> m_QueueInfo = new Queue<CLASS.QueueInfo>();
    private string m_TargetSpine;
    /// <summary>
    /// Holds the step most recently dequeued and started.
    /// </summary>
    private CLASS.QueueInfo m_CurrentQueueInfo;

    /// <summary>
    /// Only enqueues. A branch must call NextQueue or NextQueueNormal afterwards to start the
    /// chain.
    /// </summary>
    private void SetQueue(UnityAction action)
    {
        this.m_QueueInfo.Enqueue(new CLASS.QueueInfo(action));
    }

    /// <summary>
    /// Delayed advance: waits 0.25 s, then runs the next step. On an empty queue it does nothing
    /// after the wait.
    /// </summary>
    private IEnumerator NextQueue()
    {
        yield return new WaitForSeconds(0.25f);

        if (this.m_QueueInfo.Count <= 0)
        {
        }
        else
        {
            this.m_CurrentQueueInfo = this.m_QueueInfo.Dequeue();
            this.m_CurrentQueueInfo.action();
        }
    }

    /// <summary>
    /// Adapter with the GameAPI.OnCallback signature. It advances only on success; on failure
    /// nothing is dequeued, so the remaining steps stay queued and the chain stops here.
    /// </summary>
    private void NextQueueCB(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            this.NextQueueNormal();
        }
    }

    /// <summary>
    /// Immediate advance. It returns silently on an empty queue, so a completion arriving after the
    /// last step does nothing.
    /// </summary>
    private void NextQueueNormal()
    {
        if (this.m_QueueInfo.Count <= 0)
        {
            return;
        }

        this.m_CurrentQueueInfo = this.m_QueueInfo.Dequeue();
        this.m_CurrentQueueInfo.action();
    }

    public override void In()
    {
        SkeletonGraphic tempSkeleton = loading_Obj.GetComponent<SkeletonGraphic>("Character_Spine");
        // Alpha starts at 0 so the character stays invisible until SetSpine fades it in.
        tempSkeleton.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        string[] CharacterList =
            {"105", "107", "108", "115", "117", "121", "125", "138", "147", "156", "132"};
        // The int overload of Random.Range excludes the maximum, so index is 0 to 10 and any of
        // the 11 ids can be picked.
        var index = UnityEngine.Random.Range(0, CharacterList.Length);
        string targetSpine = CharacterList[index];

        AssetBundleManager.Instance.LoadBackground("loading_bg", background_rawImage);
        AssetBundleManager.Instance.LoadCharacterSpine(targetSpine, tempSkeleton,
            true, () => { tempSkeleton.Initialize(true); });
        // base.In is deferred until Preload reports completion.
        AssetBundleManager.Instance.Preload(() => { base.In(); });
    }

    protected override void OnIn()
    {
        RandomTip();
    }

    protected override void OnOut()
    {
        // Makes the character transparent and drops its skeleton data so the next In starts from a
        // blank skeleton, then removes the Loading panel from PanelManager.
        SkeletonGraphic tempSkeleton = loading_Obj.GetComponent<SkeletonGraphic>("Character_Spine");
        tempSkeleton.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        tempSkeleton.skeletonDataAsset = null;
        PanelManager.Instance.RemovePanel(GamePanelType.Loading);
    }

    /// <summary>
    /// Enqueues a load only for master types and translation data flagged for update, then the
    /// caller's action last, and starts the chain after NextQueue's 0.25 s delay. With no flags
    /// set, the queue holds just the action, which runs after the delay.
    /// </summary>
    private void CheckQueue(UnityAction action)
    {
        LoadMasterDataByType(MasterType.Sometimes);
        LoadMasterDataByType(MasterType.Month);
        LoadMasterDataByType(MasterType.Daily);
        LoadMasterDataByType(MasterType.Idle);
        LoadMasterDataByType(MasterType.Char);
        LoadMasterDataByType(MasterType.Seldom);

        LoadTransData();

        SetQueue(action);
        StartCoroutine(NextQueue());
    }

    private void RandomTip()
    {
        titleText.text = Localization.GetString("016000002");
        loadingText.text = Localization.GetString("016000001");

        // Starts the tip cycle with offset 0; it keeps rescheduling itself independently of the
        // sequence below.
        StartCoroutine(randTween(0));

        RectTransform rectTip = tip_Obj.GetComponent<RectTransform>();
        // The tip starts at scale zero and pops to full size over 0.25 s with an OutBack
        // overshoot. Only when that finishes does SetSpine start the character and bar animations.
        rectTip.localScale = Vector3.zero;
        Sequence sequence = DOTween.Sequence();
        sequence.Append(rectTip.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.OutBack)).AppendCallback(() =>
        {
            SetSpine();
        });
    }

    /// <summary>
    /// Each run reads string id 16000028 + i, prepends "0" to form a localization key and shows it.
    /// The first call uses i = 0 (id 16000028). Later runs pick i from 0 to 18, so ids range from
    /// 16000028 to 16000046. It restarts itself as a new coroutine every 2 s instead of looping.
    /// </summary>
    private IEnumerator randTween(int i)
    {
        string tipstring = Utility.LoadString(16000028 + i, string.Empty);
        tipText.text = Localization.GetString("0" + tipstring);
        yield return new WaitForSeconds(2.0f);
        int rand = UnityEngine.Random.Range(0, 19);
        StartCoroutine(randTween(rand));
    }

    private void SetSpine()
    {
        SkeletonGraphic tempSkeleton = loading_Obj.GetComponent<SkeletonGraphic>("Character_Spine");
        tempSkeleton.gameObject.SetActive(true);
        // Loops the "walk" animation on track 0.
        tempSkeleton.AnimationState.SetAnimation(0, "walk", true);

        float alpha = 0f;
        // The alpha is tweened as a local float and copied into the skeleton colour on each
        // update. SetLoadingAnimation starts at once, so the fade and the bar animation run
        // together.
        DOTween.To(() => alpha, x => alpha = x, 1f, 1f).OnUpdate(() => { tempSkeleton.color = new Color(1.0f, 1.0f, 1.0f, alpha); });
        SetLoadingAnimation();
    }

    /// <summary>
    /// Grows the bar from width 0 to 665 over 1 s with height fixed at 43, while the bar and its
    /// text fade from 0 to 1 over the same second. Only after that does LoadAsset start, so data
    /// loading waits for the intro animations.
    /// </summary>
    private void SetLoadingAnimation()
    {
        // This local lookup of the child text, not the loadingText field, is what gets faded here.
        Text loadingText = loading_Obj.GetComponent<Text>("Background/Loading_Text");
        RectTransform backgroundRect = loading_Obj.GetComponent<RectTransform>("Background/Background_Image");
        Utility.SetAlpha(loadingText.transform, 0f);
        Utility.SetAlpha(backgroundRect.transform, 0f);
        backgroundRect.sizeDelta = new Vector2(0, 43f);

        float alpha = 0f;
        Sequence sequence = DOTween.Sequence();
        sequence.Append(backgroundRect.DOSizeDelta(new Vector2(665f, 43f), 1f).SetEase(Ease.OutBack)).Join(
            DOTween.To(() => alpha, x => alpha = x, 1f, 1f).OnUpdate(() =>
            {
                Utility.SetAlpha(backgroundRect.transform, alpha);
                Utility.SetAlpha(loadingText.transform, alpha);
            })).AppendCallback(() => { StartCoroutine(LoadAsset()); });
    }

    /// <summary>
    /// Reverses the intro: the bar shrinks to width 0 and the tip shrinks to zero within the first
    /// 0.5 s, while bar, text and character fade from 1 to 0. All parts are joined, so the sequence
    /// lasts 1 s before ShowPanel runs. It does not call Out itself.
    /// </summary>
    private void OutAnimation(GamePanelType targetType)
    {
        Text loadingText = loading_Obj.GetComponent<Text>("Background/Loading_Text");
        RectTransform backgroundRect = loading_Obj.GetComponent<RectTransform>("Background/Background_Image");
        SkeletonGraphic tempSkeleton = loading_Obj.GetComponent<SkeletonGraphic>("Character_Spine");
        RectTransform rectTip = tip_Obj.GetComponent<RectTransform>();

        float alpha = 1f;
        Sequence sequence = DOTween.Sequence();
        sequence.Append(backgroundRect.DOSizeDelta(new Vector2(0f, 43f), 1f).SetEase(Ease.InBack))
            .Join(rectTip.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack))
            .Join(DOTween.To(() => alpha, x => alpha = x, 0f, 1f).OnUpdate(() =>
            {
                Utility.SetAlpha(backgroundRect.transform, alpha);
                Utility.SetAlpha(loadingText.transform, alpha);
                tempSkeleton.color = new Color(1.0f, 1.0f, 1.0f, alpha);
            })).AppendCallback(() => { PanelManager.Instance.ShowPanel(targetType); });
    }

    /// <summary>
    /// Same fade-out as the GamePanelType overload, but the final callback calls Out on this panel
    /// before opening the pop panel.
    /// </summary>
    private void OutAnimation(PopPanelType targetType)
    {
        Text loadingText = loading_Obj.GetComponent<Text>("Background/Loading_Text");
        RectTransform backgroundRect = loading_Obj.GetComponent<RectTransform>("Background/Background_Image");
        SkeletonGraphic tempSkeleton = loading_Obj.GetComponent<SkeletonGraphic>("Character_Spine");
        RectTransform rectTip = tip_Obj.GetComponent<RectTransform>();

        float alpha = 1f;
        Sequence sequence = DOTween.Sequence();
        sequence.Append(backgroundRect.DOSizeDelta(new Vector2(0f, 43f), 1f).SetEase(Ease.InBack))
            .Join(rectTip.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack))
            .Join(DOTween.To(() => alpha, x => alpha = x, 0f, 1f).OnUpdate(() =>
            {
                Utility.SetAlpha(backgroundRect.transform, alpha);
                Utility.SetAlpha(loadingText.transform, alpha);
                tempSkeleton.color = new Color(1.0f, 1.0f, 1.0f, alpha);
            })).AppendCallback(() =>
            {
                Out();
                PanelManager.Instance.ShowPopPanel(targetType);
            });
    }

    /// <summary>
    /// Runs the action after the same 0.25 s wait that NextQueue uses.
    /// </summary>
    private IEnumerator Delay(UnityAction action)
    {
        yield return new WaitForSeconds(0.25f);
        action();
    }

    private void LoadGameplayResource(UnityAction action)
    {
        // The stage is set first so that StageData reflects CurrentStageID before its type is
        // checked.
        GameplayManager.Instance.SetStage(DataManager.Instance.CurrentStageID);

        // The stage data's type and StageType are compared by their numeric values through int
        // casts.
        if ((int)GameplayManager.Instance.StageData.type == (int)StageType.PK)
        {
            // PK stages first refresh guardian data and user info, then Player_Me. Player_Me's
            // completion runs Preload with the action, so the action waits for preloading.
            SetQueue(
                (
                    () => GameAPI.Instance.Player_Guardian(new GameAPI.OnCallback(NextQueueCB), true, null)
                )
            );
            SetQueue(
                (
                    () => GameAPI.Instance.Player_User_Info(GameAPI.Instance.GetLogin().uid,
                        new GameAPI.OnCallback(NextQueueCB), true, null)
                )
            );
            SetQueue(
                (
                    () => GameManager.Instance.Player_Me(
                        () => AssetBundleManager.Instance.Preload(action))
                )
            );

            // Starts the PK chain immediately. Non-PK stages skip the queue and run the action at
            // once.
            NextQueueNormal();
        }
        else
        {
            action();
        }
    }

    /// <summary>
    /// When the type is flagged for update, the flag is cleared at queue time and a load step is
    /// enqueued. On success the stored master data is set to string.Empty and the queue advances
    /// after NextQueue's delay. On failure the master data is reset, a restart message is shown and
    /// the queue is not advanced. Unflagged types only have their stored data set to string.Empty.
    /// </summary>
    private void LoadMasterDataByType(MasterType type)
    {
        if (GameManager.Instance.IsMasterUpdate(type))
        {
            GameManager.Instance.SetIsMasterUpdate(type, false);
            SetQueue(
                (
                    () => GameManager.Instance.LoadMasterData(type, GameManager.Instance.GetMasterData(type),
                        ((isSuccess) =>
                        {
                            if (!isSuccess)
                            {
                                GameManager.Instance.ResetMasterData(type);
                                PanelManager.Instance.ShowCommonMessage(
                                    Localization.GetString("016000012"),
                                    Localization.GetString("040000010"), MessageType.RestartGame);
                            }
                            else
                            {
                                GameManager.Instance.SetMasterData(type, string.Empty);
                                StartCoroutine(NextQueue());
                            }
                        }))
                )
            );
        }
        else
        {
            GameManager.Instance.SetMasterData(type, string.Empty);
        }
    }

    /// <summary>
    /// Same pattern as LoadMasterDataByType for translation data. On failure both saved prefs keys
    /// for translation version and data are deleted before the restart message, and the chain is
    /// not advanced.
    /// </summary>
    private void LoadTransData()
    {
        if (GameManager.Instance.IsTransUpdate)
        {
            GameManager.Instance.SetIsTransUpdate(false);
            SetQueue(
                (
                    () => GameAPI.Instance.LoadTrans_Data(GameManager.Instance.TransData,
                        ((isSuccess) =>
                        {
                            if (!isSuccess)
                            {
                                ObscuredPrefs.DeleteKey(CONST.TRANS_VERSION);
                                ObscuredPrefs.DeleteKey(CONST.TRANS_DATA);

                                PanelManager.Instance.ShowCommonMessage(
                                    Localization.GetString("016000012"),
                                    Localization.GetString("040000010"), MessageType.RestartGame);
                            }
                            else
                            {
                                GameManager.Instance.SetTransData(string.Empty);
                                StartCoroutine(NextQueue());
                            }
                        }))
                )
            );
        }
        else
        {
            GameManager.Instance.SetTransData(string.Empty);
        }
    }

    private IEnumerator LoadAsset()
    {
        var scene = SceneManager.GetActiveScene();
        switch (scene.name)
        {
            case "Title":
                // Title shows its panel directly; nothing is queued.
                PanelManager.Instance.ShowPanel(GamePanelType.Title);
                break;
            case "Menu":
                // Preloads the Title, Loading and Gameplay panels and blocks this coroutine until
                // preload progress reaches 1.0.
                StartCoroutine(
                    PanelManager.Instance.PreloadPanel(new GamePanelType[]
                        {GamePanelType.Title, GamePanelType.Loading, GamePanelType.Gameplay}));

                yield return new WaitUntil(() => PanelManager.Instance.PreloadProgress() >= 1.0f);

                switch (GameManager.Instance.FromSceneName)
                {
                    case "GameplayPrologue":
                    case "LoadingTable":
                        // Long fetch chain. Most steps advance through NextQueueCB, so any failure
                        // halts it. The banner and quartz steps are handed NextQueueNormal as a
                        // parameterless continuation instead.
                        SetQueue(
                            (
                                () => GameManager.Instance.System_Get_Big_Banner(NextQueueNormal)
                            )
                        );
                        SetQueue(
                            (
                                () => GameAPI.Instance.Event_First_Transaction(new GameAPI.OnCallback(NextQueueCB), true,
                                    null)
                            )
                        );
                        SetQueue(
                            (
                                () => GameAPI.Instance.Event_Get_Push_At(new GameAPI.OnCallback(NextQueueCB), true,
                                    null)
                            )
                        );
                        SetQueue(
                            (
                                () => GameAPI.Instance.Event_Get_Sign_In_Form(new GameAPI.OnCallback(NextQueueCB), true,
                                    null)
                            )
                        );
                        SetQueue(
                            (
                                () => GameAPI.Instance.Player_Practice_Query(new GameAPI.OnCallback(NextQueueCB), true,
                                    null)
                            )
                        );
                        SetQueue(
                            (
                                () => GameAPI.Instance.Player_User_Info(GameAPI.Instance.GetLogin().uid,
                                    new GameAPI.OnCallback(NextQueueCB), true, null)
                            )
                        );
                        SetQueue(
                            (
                                () => GameAPI.Instance.Player_Refresh_Ranking_Realtime_List(
                                    new GameAPI.OnCallback(NextQueueCB), true, null)
                            )
                        );
                        SetQueue(
                            (
                                () => DataManager.Instance.Player_Shop_Info(
                                    new[] { 6, 1, 2, 3, 5 },
                                    new GameAPI.OnCallback(NextQueueCB))
                            )
                        );
                        SetQueue(
                            (
                                () => GameAPI.Instance.Player_Guardian(new GameAPI.OnCallback(NextQueueCB), true, null)
                            )
                        );
                        SetQueue(
                            (
                                () => GameAPI.Instance.Player_Stage(new GameAPI.OnCallback(NextQueueCB), true, null)
                            )
                        );
                        SetQueue(
                            (
                                () => GameAPI.Instance.Player_Unit(new GameAPI.OnCallback(NextQueueCB), true, null)
                            )
                        );
                        SetQueue(
                            (
                                () => GameAPI.Instance.Player_Stage_Treasure_Info(
                                    new GameAPI.OnCallback(NextQueueCB), true, null)
                            )
                        );
                        SetQueue(
                            (
                                () => GameAPI.Instance.Player_Vip_Status(new GameAPI.OnCallback(NextQueueCB), true,
                                    null)
                            )
                        );
                        SetQueue(
                            (
                                () => GameAPI.Instance.Player_Buy_Quartz_List(new GameAPI.OnCallback(NextQueueCB),
                                    true,
                                    null)
                            )
                        );
                        SetQueue(
                            (
                                () => GameManager.Instance.Player_Query_Quartz(NextQueueNormal)
                            )
                        );
                        SetQueue(
                            (
                                () => GameAPI.Instance.Player_Item(new GameAPI.OnCallback(NextQueueCB), true, null)
                            )
                        );
                        SetQueue(
                            (
                                () => GameAPI.Instance.Friend_List(new GameAPI.OnCallback(NextQueueCB), true, null)
                            )
                        );
                        SetQueue(
                            (
                                () => GameAPI.Instance.System_Collect_Info(new GameAPI.OnCallback(NextQueueCB), true,
                                    null)
                            )
                        );
                        SetQueue(
                            (
                                () => GameAPI.Instance.Player_Blacklist(new GameAPI.OnCallback(NextQueueCB), true, null)
                            )
                        );
                        SetQueue(
                            (
                                () => GameAPI.Instance.Player_Get_Soul_List(new GameAPI.OnCallback(NextQueueCB),
                                    true,
                                    null)
                            )
                        );
                        SetQueue(
                            (
                                () => GameAPI.Instance.Player_Get_Lng_List(new GameAPI.OnCallback(NextQueueCB), true,
                                    null)
                            )
                        );
                        SetQueue(
                            (
                                () => GameAPI.Instance.Save_Token(GameManager.Instance.FirebaseToken,
                                    new GameAPI.OnCallback(NextQueueCB), true, null)
                            )
                        );
                        // Last step: after Player_Me, it fetches the party, fills gaps, saves
                        // every party and reloads the checkpoint before the exit animation to
                        // GameLobby.
                        SetQueue(
                            (
                                () => GameManager.Instance.Player_Me(() =>
                                {
                                    GameAPI.Instance.Player_Party(
                                        new GameAPI.OnCallback(((isSuccess, errorCode, userData) =>
                                        {
                                            if (isSuccess)
                                            {
                                                // Party slots are keyed "1" to "6". Any missing slot
                                                // gets the leader unit followed by four zeros. For
                                                // example, if only "1" and "2" exist, slots "3" to
                                                // "6" are each added as [leader, 0, 0, 0, 0].
                                                for (int i = 1; i <= 6; i++)
                                                {
                                                    if (!GameAPI.Instance.GetPlayer_Party().party_data
                                                        .ContainsKey(i.ToString()))
                                                    {
                                                        GameAPI.Instance.GetPlayer_Party().party_data.Add(
                                                            i.ToString(),
                                                            new int[]
                                                            {
                                                                GameAPI.Instance.GetPlayer_Me().user_data
                                                                    .leader_unit, 0, 0, 0, 0
                                                            });
                                                    }
                                                }

                                                // This callback ignores isSuccess2, so the
                                                // checkpoint load and exit animation proceed whether
                                                // or not the save succeeded.
                                                GameAPI.Instance.Player_Set_Party_All(GameAPI.Instance
                                                        .GetPlayer_Party()
                                                        .party_data,
                                                    GameAPI.Instance.GetPlayer_Party().use_party,
                                                    new GameAPI.OnCallback(((isSuccess2, errorCode2, userData2) =>
                                                    {
                                                        EventManager.Instance.LoadCheckPoint(() =>
                                                        {
                                                            OutAnimation(GamePanelType.GameLobby);
                                                        });
                                                    })), true, null);
                                            }
                                        })), true, null
                                    );
                                })
                            )
                        );

                        // Starts the chain. For any other source scene, no steps are queued in
                        // this Menu branch.
                        NextQueueNormal();
                        break;
                    case "Gameplay":
                        // When returning somewhere other than the lobby, GameLobby is recorded as
                        // a past panel with PanelManager.
                        if (GameManager.Instance.TargetPanelType != GamePanelType.GameLobby)
                        {
                            PanelManager.Instance.AddPastPanel(GamePanelType.GameLobby);
                        }

                        // The pending scene action runs before any step is queued.
                        GameManager.Instance.ExecuteSceneAction();

                        if (DataManager.Instance.CurrentStageID == "pk_001")
                        {
                            SetQueue(
                                (
                                    () => GameAPI.Instance.Player_Refresh_Ranking_Realtime_List(
                                        new GameAPI.OnCallback(NextQueueCB), true, null)
                                )
                            );
                        }

                        if (GameManager.Instance.IsEventStage(DataManager.Instance.CurrentStageID))
                        {
                            // The event stage's type is read once, when this branch runs, and
                            // captured by the queued step.
                            var eventStageType = (int) GameAPI.Instance
                                .GetMaster_Data_Daily()
                                .stage_data.GetData(DataManager.Instance.CurrentStageID).type;
                            if (GameManager.Instance.TargetPanelType == GamePanelType.EventStage)
                            {
                                SetQueue(
                                    () => GameAPI.Instance.Player_Event_Stage(
                                        new GameAPI.OnCallback((isSuccess, errorCode, userData) =>
                                        {
                                            if (isSuccess)
                                            {
                                                // If the player's event-stage data has no entry for
                                                // this type, the target is switched to GameLobby.
                                                // The queue advances only when the fetch succeeds.
                                                if (!GameAPI.Instance.GetPlayer_Event_Stage().stage_data
                                                    .ContainsKey(eventStageType.ToString()))
                                                {
                                                    GameManager.Instance.SetTargetPanelType(GamePanelType.GameLobby);
                                                }

                                                NextQueueNormal();
                                            }
                                        }), true, null)
                                );
                            }
                        }

                        SetQueue(
                            (
                                () => GameAPI.Instance.Player_Item(new GameAPI.OnCallback(NextQueueCB), true, null)
                            )
                        );

                        SetQueue(
                            (
                                () => GameAPI.Instance.Player_Unit(new GameAPI.OnCallback(NextQueueCB), true, null)
                            )
                        );

                        // TargetPanelType is read when Player_Me completes, so a switch made by
                        // the event-stage step above takes effect here.
                        SetQueue(
                            () => GameManager.Instance.Player_Me(
                                () => { OutAnimation(GameManager.Instance.TargetPanelType); }
                            )
                        );

                        NextQueueNormal();
                        break;
                }

                break;
            case "LoadingTable":
                // Loads updated master and translation data first. The checkpoint load and the
                // scene choice happen only after every queued load succeeds.
                CheckQueue(() =>
                {
                    EventManager.Instance.LoadCheckPoint(() =>
                    {
                        // Goes to Menu once the prologue is finished or the tutorial is disabled.
                        // Otherwise it sets stage "first_battle" with GameLobby as the follow-up
                        // panel and loads GameplayPrologue.
                        if (EventManager.Instance.HasFinishedPrologue() || GameSettings.Instance.DisableTutorial)
                        {
                            GameManager.Instance.LoadScenes("Menu");
                        }
                        else
                        {
                            DataManager.Instance.SetStageID("first_battle");
                            GameManager.Instance.SetSceneAction(null,
                                GamePanelType.GameLobby);
                            GameManager.Instance.LoadScenes("GameplayPrologue");
                        }
                    });
                });

                break;
            case "GameplayPrologue":
            case "Gameplay":
                EventManager.Instance.RefreshCamera();
                // Gameplay resources are prepared first, then PreGame runs, and only its
                // completion triggers the exit to the Gameplay panel.
                LoadGameplayResource(
                    () => GameplayManager.Instance.PreGame(() => { OutAnimation(GamePanelType.Gameplay); })
                );
                break;
            case "GameplayTest":
                // The editor-test pop panel opens only when coming from GameplayTest or Gameplay;
                // otherwise this branch does nothing.
                if (GameManager.Instance.FromSceneName == "GameplayTest" ||
                    GameManager.Instance.FromSceneName == "Gameplay")
                {
                    PanelManager.Instance.SetPopPanelInfo(PopPanelType.EditorTest, true);
                    OutAnimation(PopPanelType.EditorTest);
                }

                break;
        }
    }
}
