/*
 * Shows one music list entry: SetInfo stores the title, number, unlocked flag, stage value and
 * click callback, then refreshes the texts and lock state. Awake registers the click listener,
 * which invokes the callback only while the lock overlay is hidden.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>封裝音樂播放清單的子物件demo之script </summary>
public class Sound_OneSlot : MonoBehaviour {

	string title;
	string number;
	object stage;
	UnityAction soundClickedAction;

	public int grade;

	public bool unlock;

	public Text title_Text;

	public Text name_Text;

	public Text number_Text;

	public Image Icon;

	public GameObject unlock_Obj;

	/// <summary>管理音樂播放清單的script (傳值) </summary>
	public void SetInfo(string _title, string _number, bool _unlock, object _stage = null, UnityAction _SoundClickedAction = null) {
		title = _title;
		number = _number;
		unlock = _unlock;
		stage = _stage;
		soundClickedAction = _SoundClickedAction;
		RefreshUI();
	}

	/// <summary>未解鎖按鈕</summary>
	public void UnlockSoundBtn()
	{
		IsUnlock(true, stage);
	}

	private void Awake() {
		RegisterBtnEvent();
	}

	void RegisterBtnEvent() {
		EventListenerScroll.Get(gameObject).onClick = OnClickFunction;
	}

	void OnClickFunction(GameObject go) {
		// The test reads the overlay, not the unlock field, so after UnlockSoundBtn the entry
		// becomes clickable even though unlock stays false.
		if (go == gameObject && soundClickedAction != null && !unlock_Obj.activeSelf) {
			soundClickedAction();
		}
	}

	/// <summary> 實際顯示 </summary>
	void RefreshUI() {
		title_Text.text = title + " -";
		number_Text.text = number;
		IsUnlock(unlock, stage);
	}

	void IsUnlock(bool isUnlock, object _stage)
	{
		Icon.gameObject.SetActive(isUnlock);
		unlock_Obj.SetActive(!isUnlock);
		// The prompt text is localized with the stage value passed as its argument.
		Utility.GetComponent<Text>(unlock_Obj, "Prompt/Text").text = Localization.GetString("035000012", _stage);
    }
}
