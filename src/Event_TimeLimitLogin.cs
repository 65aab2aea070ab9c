/*
 * Drives the time-limited login event page. Initial resets the page, reads the event type and id
 * from data, caches GameAPI's daily-login activity data, fills the banner texts, downloads the
 * banner image and spawns one pooled slot for each key in activity_reward_list.data_Dict. Update
 * shows the remaining time each frame and resets the event tabs once time runs out.
 * RefreshOneSlotPatchButtonQuartzCost asks every spawned slot to redraw its patch price.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using System.Collections.Generic;

public class Event_TimeLimitLogin : MonoBehaviour, IReset, IInitial
{
	public GameObject eventTimeLimitLoginOneSlotObj;
	public Image bannerImage;
	public GameObject helpImageObj;
	public Text titleText;
	public Text hintText;
	public Text remainingTimeText;
	private readonly string EVENT_TIME_LIMIT_LOGIN_ONESLOT_OBJECT_TAG = "EVENT_TIME_LIMIT_LOGIN_ONESLOT_OBJECT_TAG";
	private APIClass.Event_Get_Dau_Reward_List.Dau_Activity_Data limitLoginData;
	private ENUM.EVENT_TYPE eventType;
	private string eventId;
	private List<GameObject> m_eventTimeLimitLoginObjList = new List<GameObject>();

	void Awake()
	{
		EventListener.Get(helpImageObj).onClick = OnClickFunction;
		SetUILocalizationLabel();
	}

	public void OnClickFunction(GameObject clickedObj)
	{
		if (clickedObj == helpImageObj)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");
			PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, limitLoginData.help);
			PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
		}
	}

	public void Reset()
	{
		bannerImage.sprite = null;
		// The banner stays transparent until the download callback in SetBanner raises its alpha.
		Utility.SetAlpha(bannerImage.transform, 0);
		PoolManager.Instance.DespawnList(EVENT_TIME_LIMIT_LOGIN_ONESLOT_OBJECT_TAG, m_eventTimeLimitLoginObjList);
	}

	public void Initial(params object[] data)
	{
		// Reset runs first, so slots from an earlier Initial go back to the pool before new ones
		// are spawned.
		Reset();
		CalculateData(data);
		SetBanner();
		CreateOneSlotObjsAndSetInfo();
	}

	private void CreateOneSlotObjsAndSetInfo()
	{
		// One slot is made for each dictionary key, in the dictionary's enumeration order. Each
		// key is passed to the slot as its reward key.
		foreach(var rewardDataKey in limitLoginData.activity_reward_list.data_Dict.Keys)
		{
			var eventTimeLimitLoginObj = PoolManager.Instance.SpawnInList(EVENT_TIME_LIMIT_LOGIN_ONESLOT_OBJECT_TAG, this.eventTimeLimitLoginOneSlotObj, m_eventTimeLimitLoginObjList);
			// Each slot is given this panel's own component, so it can reach the panel, for
			// example to trigger RefreshOneSlotPatchButtonQuartzCost.
			eventTimeLimitLoginObj.GetComponent<Event_TimeLimitLogin_OneSlot>().SetInfo(eventType, eventId, rewardDataKey, gameObject.GetComponent<Event_TimeLimitLogin>());
			eventTimeLimitLoginObj.SetActive(true);
		}
	}

	private void CalculateData(params object[] data)
    {
       	eventType = (ENUM.EVENT_TYPE)data[0];
       	eventId = Utility.LoadString(data[1], string.Empty);
       	limitLoginData = GameAPI.Instance.GetEvent_Get_Dau_Reward_List().dau_activity_data;
    }

    private void SetBanner()
    {
    	titleText.text = Localization.GetString(limitLoginData.banner_title);
    	hintText.text = Localization.GetString(limitLoginData.banner_hint);
    	DownloadManager.Instance.DownloadPictureAsSpriteFromUrl(limitLoginData.activity_img_url, bannerImage, delegate()
    	{
    		Utility.SetAlpha(bannerImage.transform, 1);
    	});
    }

    private void SetUILocalizationLabel()
    {
    	// These labels are written on the slot template in Awake, not on spawned slots, so they
    	// reach any copy made from the template afterwards.
    	Utility.GetComponent<Text>(eventTimeLimitLoginOneSlotObj, "VIP/Text").text = Localization.GetString("041000008");
    	Utility.GetComponent<Text>(eventTimeLimitLoginOneSlotObj, "PatchButton/Text").text = Localization.GetString("041000005");
    }

    void Update()
    {
        CheckTimeLeft();
	}

	private void CheckTimeLeft()
    {
    	if (limitLoginData != null)
    	{
    		// An end time of 0 means no countdown is shown and no timeout check is made.
    		if (limitLoginData.activity_end_at != 0)
    		{
		    	var timeLeftInfo = GameManager.Instance.CheckTimeLeft(limitLoginData.activity_end_at, true);
				if (timeLeftInfo.timeOut)
				{
					// Resets the event tabs with this event's id once time runs out. Until then,
					// the branch below refreshes the countdown text every frame.
					PanelManager.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main).ResetTabs(false, eventId);
				}
				else
				{
					remainingTimeText.text = string.Format(Localization.GetString("041000001"), timeLeftInfo.displayString);
				}
    		}
    	}
    }

    public void RefreshOneSlotPatchButtonQuartzCost()
    {
    	// Iterates the slots spawned by the latest Initial. After Reset the list is returned to
    	// the pool.
    	foreach(var eventTimeLimitLoginObj in m_eventTimeLimitLoginObjList)
    	{
    		eventTimeLimitLoginObj.GetComponent<Event_TimeLimitLogin_OneSlot>().RefreshPatchButtonQuartzCost();
    	}
    }
}
