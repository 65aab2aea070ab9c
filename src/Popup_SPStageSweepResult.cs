/*
 * Shows sweep results as a vertical list of pooled reward slots that are revealed one at a time.
 * SetInfo stores the dungeon type and difficulty, sets the texts and starts a looping light
 * rotation. OnIn spawns the reward slots, reveals the first one and refreshes the SPStage main
 * panel's count. Each click on the scroll view reveals the next slot, or once all are shown, shows
 * the completion marker and the retry button. Retry sends a new sweep request; on success the list
 * is reset and rebuilt. The scrollbar and the ScrollRect are kept mirrored by the two Update
 * methods.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using ElneRo;

public class Popup_SPStageSweepResult : GamePanel
{
	// Reward物件
	public GameObject rewardOneSlot_obj;
	// 背景光物件
	public GameObject light_obj;
	// 完成物件
	public GameObject complete_obj;
	// 再戰一次按鈕
	public GameObject again_btn;
	// 關閉按鈕
	public GameObject close_btn;
	// ScrollView物件
	public GameObject scroll_obj;
	// 標題文字
	public Text title_text;
	// 掃蕩完成文字
	public Text compete_text;
	// ScrollRect
	public ScrollRect scrolRect;
	// Slider
	public Slider bar;

	// 獎勵背景光Sequence
	private Sequence lightSequence;

	// ENUM_STAGE種類
	private int dungeonType;
	/// <summary>
	/// Difficulty sent with a retry sweep and passed to each reward slot; SetInfo overwrites this
	/// default.
	/// </summary>
	private int difficult = 1;

	/// <summary>
	/// Index in rewardList of the most recently revealed slot; Init resets it to 0.
	/// </summary>
	private int rewardIndex;

    private readonly string REWARD_ITEM_TAG = "REWARD_ITEM_TAG";
    private List<GameObject> rewardList = new List<GameObject>();

	private void Start()
	{
		EventListener.Get(close_btn).onClick += OnClickFunction;
		EventListener.Get(again_btn).onClick += OnClickFunction;
	}

    /// <summary>
    /// Resets the list layout and each slot's state before the base closing logic runs.
    /// </summary>
    public override void Out(UnityEngine.Events.UnityAction action = null)
    {
		Init();
        for (int i = 0; i < rewardList.Count; i++)
        {
            rewardList[i].GetComponent<SweepReward_OneSlot>().Reset();
        }
        base.Out(action);
    }

	public override void In()
	{
        base.In();
    }

	protected override void OnIn()
	{
		CreateReward();
	}

    protected override void OnOut()
    {
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(REWARD_ITEM_TAG, rewardList);
		// Kill(true) completes the rotation before killing it, leaving the light at its end
		// rotation.
		lightSequence.Kill(true);
    }

    public override void SetInfo(params object[] _data)
	{
        dungeonType = Utility.LoadInt(_data[0]);
		difficult = Utility.LoadInt(_data[1]);

		title_text.text = Localization.GetString("010000041");
		compete_text.text = Localization.GetString("010000043");
		Utility.GetComponent<Text>(again_btn, "Text").text = Localization.GetString("010000067");

		LightAnimation();
	}

	// lis: EventTrigger.Scroll 監聽 ScrollView 滾動畫面
	public void UpdateScroll()
	{
		// The scrollbar and the ScrollRect run in opposite directions, e.g. a bar value of 0.25
		// gives a normalized position of 0.75.
		scrolRect.verticalNormalizedPosition = 1 - bar.value;	// Vertical : 上滑時 1 ～ 0，下滑 0 ～ 1
	}
	
	// lis: EventTrigger.Scroll 監聽 Silder 滾動拉桿
    public void UpdateSilder()
	{
		bar.value = 1 - scrolRect.verticalNormalizedPosition;	// Vertical : 上滑時 1 ～ 0，下滑 0 ～ 1
	}
	
	private void CreateReward()
	{
		// The first slot is the regular reward, and a second, bonus slot (last argument true) is
		// added only when the sweep returned bonus loot.
		GameObject rewardGo = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(REWARD_ITEM_TAG, rewardOneSlot_obj, rewardList);
		rewardGo.GetComponent<SweepReward_OneSlot>().SetRewardInfo(0, difficult, false);
		if (MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().bonus_loot.Length > 0)
		{
			rewardGo = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(REWARD_ITEM_TAG, rewardOneSlot_obj, rewardList);
			rewardGo.GetComponent<SweepReward_OneSlot>().SetRewardInfo(0, difficult, true);
		}

		scroll_obj.SetActive(true);
		rewardList[rewardIndex].SetActive(true);
		// Each revealed slot sits 300 units below the previous one (index 1 at y = -300), and the
		// content height grows by 300 to fit it.
		rewardList[rewardIndex].GetComponent<RectTransform>().anchoredPosition = new Vector3(0, rewardIndex * (-300), 0);
		scroll_obj.GetComponent<RectTransform>().sizeDelta = new Vector2(scroll_obj.GetComponent<RectTransform>().sizeDelta.x, scroll_obj.GetComponent<RectTransform>().sizeDelta.y + 300);
		rewardList[rewardIndex].GetComponent<SweepReward_OneSlot>().ShowItemAnimation();	// 獎勵動畫
		// Tells the SPStage main panel to refresh its count after the sweep.
		MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SPStage_Main>(ENUM.GamePanelType.SPStage, ENUM.PanelType.Main).UpdateCount();
	}

	// lis: EventTrigger.PointerClick 監聽 Scroll View
	public void ShowNext()
	{
		// Reveals the next slot while one remains; otherwise ends the sequence.
		if (rewardIndex + 1 < rewardList.Count)
		{
			rewardIndex += 1;
			rewardList[rewardIndex].SetActive(true);
			rewardList[rewardIndex].GetComponent<RectTransform>().anchoredPosition = new Vector3(0, rewardIndex * (-300), 0);
			scroll_obj.GetComponent<RectTransform>().sizeDelta = new Vector2(scroll_obj.GetComponent<RectTransform>().sizeDelta.x, scroll_obj.GetComponent<RectTransform>().sizeDelta.y + 300);

			// From the third slot onward, the content is moved up (187 for the third, 300 for each
			// later one) so the new slot stays in view.
			if (rewardIndex == 2)
			{
				scroll_obj.GetComponent<RectTransform>().DOLocalMoveY(scroll_obj.transform.localPosition.y + 187, 0.5f);
			}
			else if (rewardIndex > 2)
			{
				scroll_obj.GetComponent<RectTransform>().DOLocalMoveY(scroll_obj.transform.localPosition.y + 300, 0.5f);
			}

			// Fades the new slot in from transparent over 0.25s using a captured local applied in
			// OnUpdate.
			float alpha = 0;
			DOTween.Sequence().
				Append(
					DOTween.To(() => alpha, x => alpha = x, 1.0f, 0.25f).
					OnUpdate(delegate ()
					{
						Utility.SetAlpha(rewardList[rewardIndex].transform, alpha);
					})
					);

			rewardList[rewardIndex].GetComponent<SweepReward_OneSlot>().ShowItemAnimation();
		}
		else
		{
			complete_obj.SetActive(true);
			// Moving the completion marker to the last sibling places it after all slots in the
			// content.
			complete_obj.transform.SetAsLastSibling();
			again_btn.SetActive(true);
			
			// 為了取得最後一個item的高度，重新刷新!
			scroll_obj.GetComponent<RectTransform>().sizeDelta = new Vector2(scroll_obj.GetComponent<RectTransform>().sizeDelta.x, scroll_obj.GetComponent<RectTransform>().sizeDelta.y + 200);
			// The canvas is refreshed before and after setting the position so the enlarged height
			// is laid out and the view ends at the bottom.
			Canvas.ForceUpdateCanvases();
			scrolRect.verticalNormalizedPosition = 0f;
			Canvas.ForceUpdateCanvases();
		}
	}

	/// <summary>
	/// 背景光動畫
	/// </summary>
	private void LightAnimation()
	{
        lightSequence.Kill(true);
		lightSequence = DOTween.Sequence();
		// Rotates the light a full turn clockwise every two seconds at constant speed, looping
		// forever until OnOut kills it.
		lightSequence.Append(light_obj.transform.DORotate(new Vector3(0, 0, -360), 2, RotateMode.FastBeyond360).SetEase(Ease.Linear)).SetLoops(-1);
	}

	/// <summary>
	/// 掃蕩關卡
	/// </summary>
	/// <param name="isSuccess"></param>
	/// <param name="errorCode"></param>
	/// <param name="user_data"></param>
	private void OnDungeon_Sweep(bool isSuccess, int errorCode, object user_data)
	{
		// A failed sweep leaves the current results untouched.
		if (isSuccess)
		{
			Init();
			CreateReward();
		}
	}

	private void Init()
	{
		rewardIndex = 0;
		scroll_obj.gameObject.SetActive(false);
		complete_obj.SetActive(false);
		again_btn.SetActive(false);
		scrolRect.verticalNormalizedPosition = 0f;
		scroll_obj.GetComponent<RectTransform>().sizeDelta = new Vector2(scroll_obj.GetComponent<RectTransform>().sizeDelta.x, 0);

		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(REWARD_ITEM_TAG, rewardList);
	}

	private void OnClickFunction(GameObject btn)
	{
		if (btn == again_btn)
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Sends a new sweep for the same dungeon type and difficulty; OnDungeon_Sweep rebuilds
            // the list on success.
            MonoBehaviourSingleton<GameAPI>.Instance.Dungeon_Sweep(dungeonType, difficult, OnDungeon_Sweep,true);
		}
		else if (btn == close_btn)
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
			MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.SPStageSweepResult);
		}
	}
}
