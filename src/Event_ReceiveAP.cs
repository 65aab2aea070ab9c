/*
 * Drives the AP reward event page. Initial takes the event type from data[0] and the event id from
 * data[1], caches GameAPI's AP list, fills the texts, loads a character image and hands each slot
 * in receiveApObjArray its own index as its reward key. Reset undoes the layout and visibility
 * changes and resets every slot. Update checks the event end time every frame while the page runs.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Event_ReceiveAP : MonoBehaviour, IReset, IInitial
{
	public GameObject    mainEventTypeObj;
	public GameObject    mainTitleObj;
	public GameObject    mainTabScrollViewObj;
	public GameObject    titleNeedCloseObj;
	public Text          titleText;
	public GameObject    helpBtnObj;
	public Text          resetHintText;
	public RawImage      charRawImage;
	public Text          charMurmurText;
	public GameObject[]  receiveApObjArray;
	private ENUM.EVENT_TYPE eventType;
	private string       eventId;
	private APIClass.Event_Get_Ap_List eventGetApListData;

	void Awake()
	{
		RegisterBtnsEvent();
	}

	private void RegisterBtnsEvent()
	{
		EventListener.Get(helpBtnObj).onClick = OnClickFunction;
	}

	public void OnClickFunction(GameObject clickedObj)
	{
		if (clickedObj == helpBtnObj)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");
			PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, eventGetApListData.help);
			PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
		}
	}

	void Update()
	{
		CheckTimeLeft();
	}

	public void Reset()
	{
		// Moves the object to the index just before the tab scroll view, which puts it right
		// before the scroll view in sibling order. Initial does the same for mainTitleObj.
		mainEventTypeObj.transform.SetSiblingIndex(mainTabScrollViewObj.transform.GetSiblingIndex() - 1);
		// The image is hidden here and only made visible again by the load callback in SetChar.
		Utility.SetAlpha(charRawImage.transform, 0);
		charRawImage.texture = null;
		ActiveEventMainTitle(true);
		foreach(var eventReceiveApSlot in receiveApObjArray)
		{
			eventReceiveApSlot.GetComponent<Event_ReceiveAP_OneSlot>().Reset();
		}
	}

	public void Initial(params object[] data)
	{
		mainTitleObj.transform.SetSiblingIndex(mainTabScrollViewObj.transform.GetSiblingIndex() - 1);
		CalculateData(data);
		ActiveEventMainTitle(false);
		SetText();
		SetChar();
		SetReceiveAPOneSlot();
	}

	private void SetText()
	{
		titleText.text = Localization.GetString(eventGetApListData.title);
		charMurmurText.text = Localization.GetString(eventGetApListData.talk_text);
		resetHintText.text = Localization.GetString("041000085");
	}

	private void SetReceiveAPOneSlot()
	{
		for(int i = 0; i < receiveApObjArray.Length; i++)
		{
			// Slot keys are the array indices "0", "1" and so on, so reward_list must hold entries
			// under exactly those keys.
			receiveApObjArray[i].GetComponent<Event_ReceiveAP_OneSlot>().SetInfo(eventType, eventId, i.ToString());
		}
	}

	private void ActiveEventMainTitle(bool open)
	{
		titleNeedCloseObj.SetActive(open);
	}

	private void SetChar()
	{
		AssetBundleManager.Instance.LoadCharacter("147", charRawImage, false, delegate()
        {
			// Alpha is raised only once the character has loaded, so the image is not shown before
			// its texture arrives.
			Utility.SetAlpha(charRawImage.transform, 1);
        });
	}

	private void CalculateData(params object[] data)
    {
       	eventType = (ENUM.EVENT_TYPE)data[0];
       	eventId = Utility.LoadString(data[1], string.Empty);
       	eventGetApListData = GameAPI.Instance.GetEvent_Get_Ap_List();
    }

    private void CheckTimeLeft()
    {
    	if (eventGetApListData != null)
    	{
    		// An end time of 0 skips the check entirely. Otherwise the event tabs are reset
    		// whenever the remaining time reports timeOut.
    		if (eventGetApListData.activity_end_at != 0)
    		{
		    	var timeLeftInfo = GameManager.Instance.CheckTimeLeft(eventGetApListData.activity_end_at, true);
				if (timeLeftInfo.timeOut)
				{
					PanelManager.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main).ResetTabs(true, string.Empty);
				}
    		}
    	}
    }
}
