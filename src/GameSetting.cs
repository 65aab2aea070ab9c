/*
 * Shows and toggles four on/off switches: background music, sound effects, notifications and
 * battery saving. Start only wires the clicks, and SetSettingInfo paints each switch from
 * AudioManager and GameManager state and sets the labels. A click flips one setting, through
 * AudioManager for audio or through the Notification and BatterySaving obscured prefs for the
 * others. SwitchAnimation then slides the knob and repaints it once the slide ends.
 */
using UnityEngine;
using ElneRo;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using Ionic.Zlib;  

public class GameSetting : MonoBehaviour
{
	//按鈕實體
	public GameObject bgm_btn;
	public GameObject se_btn;
	public GameObject notification_btn;
	public GameObject fps_btn;

	//設置內容-label
	public Text bgm_text;
	public Text se_text;
	public Text notification_text;
	public Text fps_text;


	//切換按鈕時的移動參數
	private Vector3 openPos = new Vector3(39f, 0, 0);	//往右移
	/// <summary>
	/// Knob x positions: 39 when on, -37.5 when off; SetButtonState snaps to them, and clicks tween
	/// to them.
	/// </summary>
	private Vector3 closePos = new Vector3(-37.5f, 0, 0);	//往左移


	bool fpsIsOn = true;	//省電模式默認開啟

	// Use this for initialization
	void Start()
	{
		//監聽button-事件
		EventListener.Get(bgm_btn).onClick = OnClickFunction;
		EventListener.Get(se_btn).onClick = OnClickFunction;
		EventListener.Get(notification_btn).onClick = OnClickFunction;
		EventListener.Get(fps_btn).onClick = OnClickFunction;
	}

	//更新內容
	public void SetSettingInfo()
	{
		//設置 背景音樂
		SetButtonState(bgm_btn, MonoBehaviourSingleton<AudioManager>.Instance.IsBGMOn);

		//設置 音效
		SetButtonState(se_btn, MonoBehaviourSingleton<AudioManager>.Instance.IsEffectOn);

		//設置 通知
		SetButtonState(notification_btn, (MonoBehaviourSingleton<GameManager>.Instance.IsNotificationOn));

		//設置 省電模式
		SetButtonState(fps_btn, MonoBehaviourSingleton<GameManager>.Instance.IsBatterySaving);


		//多國語系-內容
		bgm_text.text = Localization.GetString("032000009");
		se_text.text = Localization.GetString("032000010");
		notification_text.text = Localization.GetString("032000011");
		fps_text.text = Localization.GetString("032000017");
	}


	//外觀設定
	private void SetButtonState(GameObject target, bool isOn)
	{
		// Position, sprite and label are set together, so after this call a switch never shows a
		// mixed state.
		if (isOn == true)
		{
			//移動座標設置
			target.transform.localPosition = openPos;

			//Button Style
			target.GetComponent<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("setting_button_1");

			//多國語系-按鈕
			Utility.GetComponent<Text>(target, "Btn_Text").text = Localization.GetString("016000062");
		}
		else
		{
			//移動座標設置
			target.transform.localPosition = closePos;

			//Button Style
			target.GetComponent<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("setting_button_2");

			//多國語系-按鈕
			Utility.GetComponent<Text>(target, "Btn_Text").text = Localization.GetString("016000063");
		}
	}


	//動畫mod for 按鈕切換
	private void SwitchAnimation(GameObject target, Vector3 pos, bool isOn)
	{
		//增加動畫
		Sequence mySequence = DOTween.Sequence();

		// A 0.1 second tween to pos; SetButtonState runs in the callback after the move, so the
		// sprite and label change only when the knob arrives.
		mySequence.Append(target.transform.DOLocalMove(pos, 0.1f)).AppendCallback(
			() =>
			{
				//更新內容(目的是讓動畫好看)
				SetButtonState(target, isOn);
			}
			
			);
	}

    //button事件
    private void OnClickFunction(GameObject btn)
	{
		// Each branch toggles first and then uses the new state for the knob. For audio it reads
		// AudioManager again after EnableBGM or EnableEffect; for notifications and battery saving
		// it computes the new value from GameManager before writing the pref.
		if (btn == bgm_btn)
		{
			//播放音效
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

			//設置 背景音樂
			MonoBehaviourSingleton<AudioManager>.Instance.EnableBGM(!MonoBehaviourSingleton<AudioManager>.Instance.IsBGMOn);

			//按鈕位置
			Vector3 targerPos = MonoBehaviourSingleton<AudioManager>.Instance.IsBGMOn ? openPos : closePos;

			//動畫處理
			SwitchAnimation(bgm_btn, targerPos, MonoBehaviourSingleton<AudioManager>.Instance.IsBGMOn);
		}
		else if (btn == se_btn)
		{

			//播放音效
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

			//設置 音效開關
			MonoBehaviourSingleton<AudioManager>.Instance.EnableEffect(!MonoBehaviourSingleton<AudioManager>.Instance.IsEffectOn);


			//按鈕位置
			Vector3 targerPos = MonoBehaviourSingleton<AudioManager>.Instance.IsEffectOn ? openPos : closePos;

			//動畫處理
			SwitchAnimation(se_btn, targerPos, MonoBehaviourSingleton<AudioManager>.Instance.IsEffectOn);



		}
		else if (btn == notification_btn)
		{

			//播放音效
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

			//設置 通知取消本地端處理
			bool targetIsOn = !(MonoBehaviourSingleton<GameManager>.Instance.IsNotificationOn);

			//設置自己的Prefs
			ObscuredPrefs.SetBool("Notification", targetIsOn);


			//按鈕位置
			Vector3 targerPos = targetIsOn ? openPos : closePos;

			//動畫處理
			SwitchAnimation(notification_btn, targerPos, targetIsOn);

			// Turning notifications off also clears local notifications already scheduled; turning
			// them on schedules nothing here.
			if (!targetIsOn)
			{
				//關閉時,要做的事情
				API.Instance.ClearLocalNotification();
			}
		}
		else if (btn == fps_btn)
		{
			//播放音效
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

			//設置 省電模式本地端處理
			bool targetIsOn = !(MonoBehaviourSingleton<GameManager>.Instance.IsBatterySaving);

			//設置自己的Prefs
			ObscuredPrefs.SetBool("BatterySaving", targetIsOn);	//是否為省電模式

            //修改省電狀態
			MonoBehaviourSingleton<GameManager>.Instance.SetFPS();


			//按鈕位置
			Vector3 targerPos = targetIsOn ? openPos : closePos;

			//動畫處理
			SwitchAnimation(fps_btn, targerPos, targetIsOn);
		}
	}
}
