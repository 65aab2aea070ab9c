/*
 * Shows announcements as text that scrolls left, one after another. StartUp clears earlier state
 * and requests marquee data. Its callback runs only while the lobby panel is current: it turns
 * player and system entries into localized strings in a FIFO queue, and coroutines queue repeating
 * system entries again. Update polls couldShowNextMarquee, which gates spawning. Each spawned text
 * clears the gate, and its tween sets it again once the text has moved far enough for the next
 * one. Reset, called from StartUp and Stop, kills tweens, stops coroutines and returns pooled
 * texts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using APIClass;
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Marquee : MonoBehaviour
{

    public GameObject marqueeTextOneSlot;

    const string MARQUEE_ONE_SLOT_TAG = "MARQUEE_ONE_SLOT_TAG";

    // Next marquee move start sequnce
    IEnumerator moveIEnumerator;

    /// <summary>
    /// Gate for spawning the next text. The fetch callback and each tween's mid-move callback set
    /// it; starting a text and Reset clear it.
    /// </summary>
    bool couldShowNextMarquee;

    Queue<string> marqueeQueues = new Queue<string>();

    List<IEnumerator> marqueeIEnumeratorList = new List<IEnumerator>();

    List<Sequence> marqueeMoveSequenceList = new List<Sequence>();

    List<GameObject> marqueeTextObjList = new List<GameObject>();

    /// <summary>
    /// Spacing added to a text's width before the next text may start.
    /// </summary>
    float picTextGap = 35.5f;

    /// <summary>
    /// Added to the travel distance, so a text keeps moving after the next one has been released.
    /// </summary>
    int textGap = 790;

    public void StartUp()
    {
        Reset();

        // Any exception thrown inside is caught and only logged; if it happens before the end,
        // couldShowNextMarquee stays false.
        GameAPI.OnCallback onCallback = (bool isSuccess, int errorCode, object userData) => {
            try
            {
                if (isSuccess)
                {
                    // Outside the lobby nothing is queued and the gate stays false, so no text
                    // scrolls.
                    if (MonoBehaviourSingleton<PanelManager>.Instance.CurrentPanel.type != ENUM.GamePanelType.GameLobby)
                    {
                        return;
                    }

                    foreach (string id in MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Get_Marquee().player_marquee.data_Dict.Keys)
                    {
                        APIClass.System_Get_Marquee.Player_Marquee tmp = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Get_Marquee().player_marquee.GetData(id);

                        // Slot 0 holds the display nickname and slots 1..n hold the parameters in
                        // dictionary order. A true value localizes the key; false inserts the key
                        // as is. For example, two params give a 3-element array.
                        string[] args = new string[1 + tmp.param_list.Count];

                        int paramCount = 0;
                        args[paramCount] = MonoBehaviourSingleton<DataManager>.Instance.GetNickName(tmp.nickname);
                        foreach (string key in tmp.param_list.Keys)
                        {
                            paramCount++;
                            args[paramCount] = tmp.param_list[key] ? Localization.GetString(key) : key;
                        }

                        string marqueeText = Localization.GetString(tmp.str_id, args);

                        AddMarqueeQueue(marqueeText);
                    }

                    foreach (string id in MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Get_Marquee().system_marquee.data_Dict.Keys)
                    {
                        APIClass.System_Get_Marquee.System_Marquee tmp = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Get_Marquee().system_marquee.GetData(id);

                        string marqueeText = Localization.GetString(tmp.str_id);

                        // An interval of 0 queues the text once. Any other value starts a
                        // coroutine that queues it again every interval_sec seconds until Reset
                        // stops it.
                        if (tmp.interval_sec == 0)
                        {
                            AddMarqueeQueue(marqueeText);
                        }
                        else
                        {
                            IEnumerator marqueeIEnumerator = LoopAddMarqueeQueue(marqueeText, tmp.interval_sec);
                            marqueeIEnumeratorList.Add(marqueeIEnumerator);
                            StartCoroutine(marqueeIEnumerator);
                        }
                    }

                    couldShowNextMarquee = true;
                }
            }
            catch
            {
                Utility.DebugLog("System_Get_Marquee error!");
            }

          };

        MonoBehaviourSingleton<GameAPI>.Instance.System_Get_Marquee(onCallback, true);
    }

    void Update()
    {
        if (couldShowNextMarquee)
        {
            NextMarqueeQueue();
        }
    }

    public void Stop()
    {
        Reset();
    }

    void Reset()
    {
        marqueeQueues.Clear();

        foreach (Sequence tmp in marqueeMoveSequenceList)
        {
            tmp.Kill(false);
        }

        marqueeMoveSequenceList.Clear();

        foreach (IEnumerator tmp in marqueeIEnumeratorList)
        {
            if (tmp != null)
            {
                StopCoroutine(tmp);
            }
        }

        marqueeIEnumeratorList.Clear();
        // Keeps the latest move coroutine in the list so that a later Reset stops it. It is null
        // before any text has moved, which is why the loop above skips null entries.
        marqueeIEnumeratorList.Add(moveIEnumerator);

        foreach (GameObject tmp in marqueeTextObjList)
        {
            MonoBehaviourSingleton<PoolManager>.Instance.Despawn(MARQUEE_ONE_SLOT_TAG, tmp, true);
        }

        marqueeTextObjList.Clear();

        couldShowNextMarquee = false;
    }

    IEnumerator LoopAddMarqueeQueue(string str, int loopSeconds)
    {
        while (true)
        {
            AddMarqueeQueue(str);

            yield return new WaitForSeconds(loopSeconds);
        }
    }

    void AddMarqueeQueue(string str)
    {
        marqueeQueues.Enqueue(str);
    }

    void NextMarqueeQueue()
    {
        // An empty queue leaves the gate set, so Update retries every frame until something is
        // queued.
        if (marqueeQueues.Count <= 0)
        {
            return;
        }

        couldShowNextMarquee = false;

        string marqueeText = marqueeQueues.Dequeue();

        GameObject marqueeObj = MonoBehaviourSingleton<PoolManager>.Instance.Spawn(MARQUEE_ONE_SLOT_TAG, marqueeTextOneSlot);
        marqueeObj.transform.localPosition = Vector3.zero;
        marqueeObj.GetComponent<Text>().text = marqueeText;
        marqueeObj.SetActive(true);

        marqueeTextObjList.Add(marqueeObj);

        // Only the newest move coroutine is remembered here.
        moveIEnumerator = MoveMarqueeNextFrame(marqueeObj, marqueeText);
        StartCoroutine(moveIEnumerator);
    }

    IEnumerator MoveMarqueeNextFrame(GameObject obj, string str)
    {
        // Reads the RectTransform width one frame after the text was assigned.
        yield return 0;

        int showNextDistance = (int)(obj.GetComponent<RectTransform>().sizeDelta.x + picTextGap);

        // The speed is 3 units per frame at 60 fps, i.e. 180 units per second. For example, with
        // width 400 the distance is (int)435.5 = 435, so the next text is allowed after 435/180 ≈
        // 2.42 s. The full move is 435 + 790 = 1225 units, lasting about 6.81 s.
        float showNextMarqueeTime = showNextDistance / 3f / 60f; // 3 dotween 60 time2 60 second

        Sequence tweenSequence = DOTween.Sequence();
        marqueeMoveSequenceList.Add(tweenSequence);

        tweenSequence
            .Append(obj.transform.DOLocalMoveX(-(showNextDistance + textGap), (showNextDistance + textGap) / 3f / 60f).SetEase(Ease.Linear))
            .InsertCallback(showNextMarqueeTime, () =>
            {
                couldShowNextMarquee = true;
            })
            .AppendCallback(() =>
            {
                // At the end of the move, the sequence removes itself from the kill list before
                // the text returns to the pool.
                marqueeMoveSequenceList.Remove(tweenSequence);
                DespawnMarquee(obj);
            });
    }

    void DespawnMarquee(GameObject obj)
    {
        // Only tracked objects are despawned, so a text that Reset already returned is not
        // despawned a second time.
        if (marqueeTextObjList.Count > 0 && marqueeTextObjList.Contains(obj))
        {
            MonoBehaviourSingleton<PoolManager>.Instance.Despawn(MARQUEE_ONE_SLOT_TAG, obj, true);
            marqueeTextObjList.Remove(obj);
        }
    }

}
