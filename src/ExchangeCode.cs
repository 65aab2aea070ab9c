/*
 * Drives a redeem-code panel: the typed text is captured when editing ends, and the button sends
 * it to GameAPI.Player_Redeem_Code or shows a toast when it is empty.
 */
using UnityEngine;
using ElneRo;
using UnityEngine.UI;  
  
public class ExchangeCode : MonoBehaviour
{
	public GameObject change_btn;

	public Text msg_text;
	public InputField code_input;

	private string inputCode;



	void OnDisable()
	{
		//執行本物件關閉時, 重置輸入
		code_input.text = string.Empty;

		// Clearing both the field and the cached code keeps a reopened panel from submitting the
		// previous code.
		inputCode = string.Empty;
	}

	// Use this for initialization
	void Start()
	{
		//多國語系-label
		msg_text.text = Localization.GetString("032000013");

		//多國語系-button
		Utility.GetComponent<Text>(change_btn, "Text").text = Localization.GetString("016000064");
		
		//監聽button-事件
		EventListener.Get(change_btn).onClick = OnClickFunction;

		//監聽-finish輸入事件
		code_input.onEndEdit.AddListener(a => { UpdateInput(code_input); });
	}

	//Finish 輸入時,要做的事件
	public void UpdateInput(InputField target)
	{
		// Only the end of an edit updates inputCode, so the button sends the last committed text.
		inputCode = target.text;
	}



	//button事件
	private void OnClickFunction(GameObject btn)
	{
		if (btn == change_btn)
		{
			//播放音效
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

			if (Utility.StringCheck(inputCode)) 
			{
				//送出效換碼
				MonoBehaviourSingleton<GameAPI>.Instance.Player_Redeem_Code(inputCode, OnPlayer_Redeem_Code, true, null);
			}
			else
			{ 
				PanelManager.Instance.ShowToastMessage(Localization.GetString("032000018"), 1);
			}
		}
	}

	/// <summary>
	/// Only success is handled here; a failed redeem shows nothing from this method.
	/// </summary>
	private void OnPlayer_Redeem_Code(bool isSuccess, int errorCode, object userData)
	{
		if (isSuccess == true)
		{
			//顯示-成功
			PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("041000007"), MessageType.Confirm);
		}
	}
}
