/*
 * Lets the player pick an exploration duration and start the exploration. SetInfo receives the
 * area key, difficulty key and character id array. Before opening, In builds one pooled clock per
 * key of explore_timereward_data, each named after its key and filled in proportion to its value,
 * and selects the first. Clicking a clock moves the shared selectedHintObj under it, so the chosen
 * duration is read back from that object's parent name. Starting asks for confirmation and sends
 * the start request; on success it flags the main field panel to drop the difficulty panel, closes
 * this popup and shows the field screen.
 */
using System.Collections.Generic;
using UnityEngine;
using ElneRo;
using UnityEngine.UI;
using System.Linq;

public class Popup_SelectExploreTime : GamePanel
{
    public GameObject closeBtnObj;
    public GameObject selectedHintObj; // 被選擇的提示物件
    public GameObject startExploreBtnObj; // 開始探查按鈕
    public Text titleText;
    public Text hintText; // 提示文字
    public GameObject timerObj;

    string fieldAreaKey;
    string difficultyKey;

    private readonly string TIMER_OBJECT_TAG = "TIMER_OBJECT_TAG";
    List<GameObject> m_timerObjList = new List<GameObject>();
    string[] exploreCharIdArray;
    #region Master & Player data
    /// <summary>
    /// Reads the master table on each access; its keys are the timer keys sent to the server, and
    /// its values are seconds.
    /// </summary>
    Dictionary<string, int> exploreTimerewardData { get { return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().explore_timereward_data; } }
    #endregion

    #region INITIAL

    void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    public override void In()
    {
        // Clocks are built and the first one selected before base.In, so they are in place by the
        // time the popup opens.
        SetClocks();
        base.In();
    }

    protected override void OnIn()
    {
        // SetParent in ChoiceClock keeps world scale by default, so the hint's local scale is set
        // back to one on opening.
        selectedHintObj.transform.localScale = Vector3.one;
    }

    protected override void OnOut()
    {
        // Returns the clocks to the pool; the next In spawns a fresh set.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(TIMER_OBJECT_TAG, m_timerObjList);
    }

    public override void SetInfo(params object[] _data)
    {
        fieldAreaKey = Utility.LoadString(_data[0]);
        difficultyKey = Utility.LoadString(_data[1]);
        exploreCharIdArray = (string[])_data[2];
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        EventListener.Get(startExploreBtnObj).onClick = OnClickFunction;
    }

    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("034000038");
        hintText.text = Localization.GetString("034000034");
        Utility.GetComponent<Text>(startExploreBtnObj, "Text").text = Localization.GetString("034000037");
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == closeBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.SelectExploreTime);
        }
        else if (clickedObj == startExploreBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // The selected timer key is the name of the clock that currently holds
            // selectedHintObj.
            string timerKey = selectedHintObj.transform.parent.gameObject.name;
            string message = string.Format(Localization.GetString("034000039"), GetDisplayTimer(timerKey));
            // Only closes the confirmation message, so this popup stays open.
            UnityEngine.Events.UnityAction unityActionRetry = () =>
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
            };
            UnityEngine.Events.UnityAction unityActionYes = () =>
            {
                // The difficulty and timer keys are parsed to int for the request.
                MonoBehaviourSingleton<GameAPI>.Instance.Explore_Explore_Start(fieldAreaKey, Utility.LoadInt(difficultyKey), exploreCharIdArray, Utility.LoadInt(timerKey), (isSuccess, errorCode, userData) =>
                {
                    if (isSuccess)
                    {
                        // FieldExploration_Main reads this flag in OnIn and removes the
                        // difficulty-choice panel from panel history.
                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<FieldExploration_Main>(ENUM.GamePanelType.FieldExploration, ENUM.PanelType.Main).removeExploreChoiceDifficultyPanel = true;
                        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.SelectExploreTime);
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.FieldExploration);
                    }
                });
            };

            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), message, unityActionYes, unityActionRetry);
        }
        else
        {
            // Any other clicked object is one of the spawned clocks, whose click was registered in
            // SetClocks.
            ChoiceClock(clickedObj);
        }
    }
    #endregion

    #region Module function
    private void SetClocks()
    {
        // Each clock's fill is its seconds divided by the last entry's seconds, as a float; for
        // example, 3600, 7200 and 14400 fill 0.25, 0.5 and 1.
        float max_time = exploreTimerewardData[exploreTimerewardData.Keys.Last()];
        foreach (var key in exploreTimerewardData.Keys)
        {
            GameObject tmpTimerObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(TIMER_OBJECT_TAG, timerObj, m_timerObjList);
            EventListener.Get(tmpTimerObj).onClick = OnClickFunction;
            tmpTimerObj.name = key;
            Utility.GetComponent<Image>(tmpTimerObj, "Time_Image").fillAmount = exploreTimerewardData[key] / max_time;
            Utility.GetComponent<Text>(tmpTimerObj, "Text").text = GetDisplayTimer(key);
            tmpTimerObj.SetActive(true);
        }
        ChoiceClock();
    }

    private void ChoiceClock(GameObject tmpTimerObj = null) // 不傳則預設為第一個
    {
        // With no argument the first key is selected; the matching clock gets full alpha and the
        // rest get half alpha.
        string selectedName = tmpTimerObj == null ? exploreTimerewardData.Keys.First() : tmpTimerObj.name;
        GameObject clickedTimerObj = null;
        foreach (GameObject oneTimeObj in m_timerObjList)
        {
            float alpha = oneTimeObj.name == selectedName ? 1 : 0.5f;
            if (oneTimeObj.name == selectedName)
            {
                clickedTimerObj = oneTimeObj;
            }
            Utility.SetAlpha(oneTimeObj.transform.Find("Image"), alpha);
            Utility.SetAlpha(oneTimeObj.transform.Find("Time_Image"), alpha);
        }
        selectedHintObj.transform.SetParent(clickedTimerObj.transform);
        selectedHintObj.transform.localPosition = Vector3.zero;
        // Moving the hint first among its siblings makes it draw behind the clock's other
        // children.
        selectedHintObj.transform.SetAsFirstSibling();
    }

    private string GetDisplayTimer(string timerKey) // 轉換秒為小時或分，顯示於玩家
    {
        int time = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().explore_timereward_data[timerKey];
        string str = string.Empty;
        // Uses integer division, so under 3600 seconds shows whole minutes and anything longer
        // shows whole hours; for example, 1800 gives 30 minutes and 5400 gives 1 hour.
        if (time / 60 < 60)
        {
            str = string.Format(Localization.GetString("034000036"), time / 60);
        }
        else
        {
            str = string.Format(Localization.GetString("034000035"), time / 3600);
        }
        return str;
    }
    #endregion
}
