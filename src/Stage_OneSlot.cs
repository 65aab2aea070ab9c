/*
 * Drives one stage button on a stage map. SetStageInfo stores the stage key and calls RefreshUI.
 * RefreshUI first runs CalculateData to cache the player's progress record (event or normal) and
 * the master stage record. Each Set method then reads those cached fields to toggle and place the
 * boss label, character head and frame, body image, stars, SSS badge, tint and bouncing hint.
 * CheckPlayAnimation then runs a one-time DOTween reveal for unlocked, unfinished stages. Clicking
 * shows a confirm popup or a toast, and Reset clears images and tweens for pooled reuse.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ElneRo;
using ENUM;

//特殊Icon類型
//0:無Icon
//1:Boss
//2:主角
//3:特殊Icon
public class Stage_OneSlot : MonoBehaviour, IReset
{
	public GameObject hintImageObj;
	public GameObject sssTextImageObj;
	public GameObject bossTextImageObj;
	public GameObject starsObj;
	public GameObject unitImageObj;

	public Image charFrameImage;
	public RawImage charRawImage;

	public RawImage stageBodyRawImage;
	public Image stageBodyImage;

	public Image stageBottomImage;
	public Image stageMaskImage;
	public Image[] starImageArray;

	public ParticleSystem particle;

	private const int MAX_STAGE_STAR_COUNT = 3;

	/// <summary>
	/// Key of the stage this slot shows; it also becomes the GameObject name and is the lookup key
	/// into both the player progress table and the master stage table.
	/// </summary>
	private string stageKey;

	//資料相關
	private APIClass.Player_Stage.Stage_Data playerStageData;
	/// <summary>
	/// CalculateData fills only one of the two player records, chosen by IsEventStage, and every
	/// later method branches on the same test so it reads the one that was filled.
	/// </summary>
	private APIClass.Player_Event_Stage.Stage_Data playerEventStageData;
	/// <summary>
	/// Master record for the stage; its boss_fram value, read as STAGE_ICON_TYPE, picks which icon
	/// parts are shown and where the hint and SSS badge sit, and boss_tag_img names the image to
	/// load.
	/// </summary>
	private APIClass.Master_Data_Daily.Stage_Data stageData;

	//動畫相關
	private Sequence stageSequence;
	/// <summary>
	/// Durations in seconds of the two DOTween fades in StageAnimation, with delayTime as the pause
	/// between them.
	/// </summary>
	public float stageAlphaSpeed1;
	public float stageAlphaSpeed2;
	public float delayTime;

	private enum STAGE_ICON_TYPE
	{
		NONE = 0,
		BOSS = 1,
		CHARACTER = 2,
		SPECIAL = 3,
	}

	private void Awake()
	{
		RegisterBtnsEvent();
	}

	public void Reset()
	{
		charFrameImage.sprite = null;
		charRawImage.texture = null;

		if (stageBodyRawImage != null)
		{
			stageBodyRawImage.texture = null;
		}

		if (stageBodyImage != null)
		{
			stageBodyImage.sprite = null;
		}

		foreach (Image starImage in starImageArray)
		{
			starImage.sprite = null;
		}
		//防止Prefab池未關掉動畫
		DOTween.Kill(hintImageObj.transform, false);
		TweenExtensions.Kill(stageSequence, true);
	}

	private void RegisterBtnsEvent()
	{
		EventListener.Get(this.gameObject).onClick = OnClickFunction;
		// The prefab needs a direct child named exactly Buttom_Image: Transform.Find returns null
		// otherwise and this line would throw. Clicks on that child and on the root run the same
		// handler.
		EventListener.Get(this.gameObject.transform.Find("Buttom_Image").gameObject).onClick = OnClickFunction;
	}

	public void OnClickFunction(GameObject obj)
	{
		// OpenStageConfirm returns a message for this stage. When Utility.StringCheck rejects it,
		// the EnterStageConfirm popup is filled with the key and opened; otherwise the message is
		// shown as a toast for one second.
		string errorString = MonoBehaviourSingleton<GameManager>.Instance.OpenStageConfirm(stageKey);
		MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
		if (!Utility.StringCheck(errorString))
		{
			MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.EnterStageConfirm, stageKey);
			MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.EnterStageConfirm);
		}
		else
		{
			MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(errorString, 1f);
		}
	}

#region 更新UI
	/// <summary>
	/// The order matters because CheckPlayAnimation reads the records that RefreshUI caches through
	/// CalculateData.
	/// </summary>
	public void SetStageInfo(string _stageKey)
	{
		stageKey = _stageKey;
		this.gameObject.name = stageKey;
		RefreshUI();
		CheckPlayAnimation();
	}

	private void RefreshUI()
	{
		// Must run first, since every Set method below reads playerStageData, playerEventStageData
		// or stageData.
		CalculateData();
		SetBossTextImageObj();
		SetCharFrameImage();
		SetCharRawImage();
		SetStageBodyImage();
		SetStars();
		SetSSSTextImageObj();
		SetObjColor();
		SetHintObj();
	}

	/// <summary>
	/// A stage counts as unlocked when its key is in the player's progress table. Unlocked,
	/// unfinished stages get a bouncing hint; finished ones hide it and clear the mask, and locked
	/// ones hide it.
	/// </summary>
	private void SetHintObj()
	{
		if (MonoBehaviourSingleton<GameManager>.Instance.IsEventStage(stageKey))
		{

			if (playerEventStageData.stage.ContainsKey(stageKey))
			{
				if (playerEventStageData.stage.GetData(stageKey).is_finished)
				{
					hintImageObj.SetActive(false);
					Utility.SetAlpha(stageMaskImage.transform, 0);
				}
				else
				{
					hintImageObj.SetActive(true);
					// The base height follows the icon type so the hint clears the icon shown, and
					// it must be set before the tween, which reads it. Example: a BOSS stage
					// starts at y=207 and bobs between 207 and 227, each leg taking half a second.
					switch ((STAGE_ICON_TYPE)(int)stageData.boss_fram)
					{
						case STAGE_ICON_TYPE.NONE:
							hintImageObj.transform.localPosition = new Vector3(0, 120f, 0f); 
							break;
						case STAGE_ICON_TYPE.SPECIAL:
							hintImageObj.transform.localPosition = new Vector3(0, 150f, 0f); 
							break;
						case STAGE_ICON_TYPE.CHARACTER:
							hintImageObj.transform.localPosition = new Vector3(0, 205f, 0f);
							break;
						case STAGE_ICON_TYPE.BOSS:
							hintImageObj.transform.localPosition = new Vector3(0, 207f, 0f); 
							break;
					}
					// Loops endlessly in yoyo mode; Reset kills tweens on this transform.
					hintImageObj.transform.DOLocalMoveY(hintImageObj.transform.localPosition.y + 20, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
				}
			}
			else
			{
				hintImageObj.SetActive(false);
			}
		}
		else
		{
			// Normal stages follow the same rules with playerStageData.
			if (playerStageData.stage.ContainsKey(stageKey))
			{
				if (playerStageData.stage.GetData(stageKey).is_finished)
				{
					hintImageObj.SetActive(false);
					Utility.SetAlpha(stageMaskImage.transform, 0);
				}
				else
				{
					hintImageObj.SetActive(true);
					switch ((STAGE_ICON_TYPE)(int)stageData.boss_fram)
					{
						case STAGE_ICON_TYPE.NONE:
							hintImageObj.transform.localPosition = new Vector3(0, 120f, 0f);
							break;
						case STAGE_ICON_TYPE.SPECIAL:
							hintImageObj.transform.localPosition = new Vector3(0, 150f, 0f);
							break;
						case STAGE_ICON_TYPE.CHARACTER:
							hintImageObj.transform.localPosition = new Vector3(0, 205f, 0f);
							break;
						case STAGE_ICON_TYPE.BOSS:
							hintImageObj.transform.localPosition = new Vector3(0, 207f, 0f);
							break;
					}
					hintImageObj.transform.DOLocalMoveY(hintImageObj.transform.localPosition.y + 20, 0.5f).SetEase(Ease.Linear).SetLoops(-1,LoopType.Yoyo);
				}
			}
			else
			{
				hintImageObj.SetActive(false);
			}
		}


	}

#region 動畫相關
	/// <summary>
	/// The prepended callback zeroes every part's alpha and starts the particle. The first fade
	/// raises the mask from 0 to 1 over stageAlphaSpeed1, then after delayTime the second fade
	/// feeds SetStageAlpha over stageAlphaSpeed2. The sequence is kept so Reset can stop it.
	/// </summary>
	private void StageAnimation()
	{
		// Local values tweened by DOTween.To; the OnUpdate callbacks copy them onto the UI each
		// frame.
		float alpha = 0;
		float alpha2 = 0;
		stageSequence = DOTween.Sequence();
		stageSequence.PrependCallback(() =>
		{
			AnimationInit();
			particle.Play();
		})
		.Append(DOTween.To(() => alpha, x => alpha = x, 1f, stageAlphaSpeed1)
			.OnUpdate(() => { Utility.SetAlpha(stageMaskImage.transform, alpha); })).AppendInterval(delayTime)
			.Append(DOTween.To(() => alpha2, x => alpha2 = x, 1f, stageAlphaSpeed2)
			.OnUpdate(() => { SetStageAlpha(alpha2); }));
	}

	/// <summary>
	/// Crossfades the mask out while the icon parts fade in. Example: alpha 0.25 gives the mask
	/// 0.75 and the stars, hint and matching icon 0.25. Body images fade only for SPECIAL (3), and
	/// unitImageObj only for BOSS (1) or CHARACTER (2).
	/// </summary>
	private void SetStageAlpha(float alpha)
	{
		Utility.SetAlpha(stageMaskImage.transform, 1 - alpha);
		Utility.SetAlpha(starsObj.transform, alpha);
		if ((int)stageData.boss_fram == 3)
		{
			if (stageBodyImage != null)
			{
				Utility.SetAlpha(stageBodyImage.transform, alpha);
			}
			if (stageBodyRawImage != null)
			{
				Utility.SetAlpha(stageBodyRawImage.transform, alpha);
			}
		}
		if ((int)stageData.boss_fram == 2 || (int)stageData.boss_fram == 1)
		{
			Utility.SetAlpha(unitImageObj.transform, alpha);
		}
		Utility.SetAlpha(hintImageObj.transform, alpha);
	}

	private void AnimationInit()
	{
		Utility.SetAlpha(stageMaskImage.transform, 0);
		Utility.SetAlpha(starsObj.transform, 0);
		Utility.SetAlpha(unitImageObj.transform, 0);
		Utility.SetAlpha(hintImageObj.transform, 0);
		if (stageBodyImage != null)
		{
			Utility.SetAlpha(stageBodyImage.transform, 0);
		}
		if (stageBodyRawImage != null)
		{
			Utility.SetAlpha(stageBodyRawImage.transform, 0);
		}
	}
#endregion 動畫相關


	//設定顏色
	private void SetObjColor()
	{
		// Tints the whole slot hierarchy white for stages in the progress table and gray for the
		// others.
		if (MonoBehaviourSingleton<GameManager>.Instance.IsEventStage(stageKey))
		{
			if (playerEventStageData.stage.ContainsKey(stageKey))
			{
				Utility.SetColor(this.gameObject.transform , Color.white , null);
			}
			else
			{
				Utility.SetColor(this.gameObject.transform, Color.gray, null);
			}
		}
		else
		{
			if (playerStageData.stage.ContainsKey(stageKey))
			{
				Utility.SetColor(this.gameObject.transform, Color.white, null);
			}
			else
			{
				Utility.SetColor(this.gameObject.transform, Color.gray, null);
			}
		}
		// The mask is set fully transparent after tinting, so a slot that is not being revealed
		// shows no mask.
		Utility.SetAlpha(stageMaskImage.transform, 0);
	}

	//設定SSSText
	private void SetSSSTextImageObj()
	{
		// The SSS badge appears only when the stage is in the progress table and its sss_reward
		// flag is set. NONE and SPECIAL place it at y=34 scaled 1.3; CHARACTER at y=154 and BOSS
		// at y=166 use normal scale.
		if (MonoBehaviourSingleton<GameManager>.Instance.IsEventStage(stageKey))
		{

			if (playerEventStageData.stage.ContainsKey(stageKey))
			{
				if (playerEventStageData.stage.GetData(stageKey).sss_reward)
				{
					sssTextImageObj.SetActive(true);
					switch ((STAGE_ICON_TYPE)(int)stageData.boss_fram)
					{
						case STAGE_ICON_TYPE.NONE:
						case STAGE_ICON_TYPE.SPECIAL:
							sssTextImageObj.transform.localPosition = new Vector3(0, 34, 0);
							sssTextImageObj.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
							break;
						case STAGE_ICON_TYPE.CHARACTER:
							sssTextImageObj.transform.localPosition = new Vector3(0, 154, 0);
							sssTextImageObj.transform.localScale = Vector3.one;
							break;
						case STAGE_ICON_TYPE.BOSS:
							sssTextImageObj.transform.localPosition = new Vector3(0, 166, 0);
							sssTextImageObj.transform.localScale = Vector3.one;
							break;
					}
				}
				else
				{
					sssTextImageObj.SetActive(false);
				}
			}
			else
			{
				sssTextImageObj.SetActive(false);
			}
		}
		else
		{
			if (playerStageData.stage.ContainsKey(stageKey))
			{
				if (playerStageData.stage.GetData(stageKey).sss_reward)
				{
					sssTextImageObj.SetActive(true);
					switch ((STAGE_ICON_TYPE)(int)stageData.boss_fram)
					{
						case STAGE_ICON_TYPE.NONE:
						case STAGE_ICON_TYPE.SPECIAL:
							sssTextImageObj.transform.localPosition = new Vector3(0, 34, 0);
							sssTextImageObj.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
							break;
						case STAGE_ICON_TYPE.CHARACTER:
							sssTextImageObj.transform.localPosition = new Vector3(0, 154, 0);
							sssTextImageObj.transform.localScale = Vector3.one;
							break;
						case STAGE_ICON_TYPE.BOSS:
							sssTextImageObj.transform.localPosition = new Vector3(0, 166, 0);
							sssTextImageObj.transform.localScale = Vector3.one;
							break;
					}
				}
				else
				{
					sssTextImageObj.SetActive(false);
				}
			}
			else
			{
				sssTextImageObj.SetActive(false);
			}
		}
	}

	//設定角色頭像
	private void SetCharRawImage()
	{
		// BOSS (1) and CHARACTER (2) both show a character head loaded from boss_tag_img; other
		// types hide it.
		if ((int)stageData.boss_fram == 2 || (int)stageData.boss_fram == 1)
		{
			charRawImage.gameObject.SetActive(true);
			MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterHead(stageData.boss_tag_img, charRawImage);
		}
		else
		{
			charRawImage.gameObject.SetActive(false);
		}
	}

	//設定角色種族框和進度條
	private void SetCharFrameImage()
	{
		if ((int)stageData.boss_fram == 2)
		{
			charFrameImage.gameObject.SetActive(true);
			charFrameImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("frame_chr2");
		}
		else if ((int)stageData.boss_fram == 1)
		{
			charFrameImage.gameObject.SetActive(true);
			charFrameImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("frame_chr6");
		}
		else
		{
			charFrameImage.gameObject.SetActive(false);
		}
	}

	//設定關卡主體圖片
	private void SetStageBodyImage()
	{
		// Only SPECIAL (3) stages show a body image from boss_tag_img. Either field may be
		// unassigned; an assigned Image loads through SpriteManager and an assigned RawImage
		// through AssetBundleManager.
		if (stageBodyImage != null)
		{
			if ((int)stageData.boss_fram == 3)
			{
				stageBodyImage.gameObject.SetActive(true);
				stageBodyImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(stageData.boss_tag_img);
			}
			else
			{
				stageBodyImage.gameObject.SetActive(false);
			}
		}

		if (stageBodyRawImage != null)
		{
			if ((int)stageData.boss_fram == 3)
			{
				stageBodyRawImage.gameObject.SetActive(true);
				MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(stageData.boss_tag_img, stageBodyRawImage);
			}
			else
			{
				stageBodyRawImage.gameObject.SetActive(false);
			}
		}
	}

	//設定Boss名稱顯示
	private void SetBossTextImageObj()
	{
		bossTextImageObj.SetActive((int)stageData.boss_fram == 1);
	}

	//設定星星
	private void SetStars()
	{
		// Uses the first MAX_STAGE_STAR_COUNT entries of starImageArray, so the array needs at
		// least three. Example: starCount 2 lights indices 0 and 1 and darkens 2; 0 darkens all, 3
		// or more lights all. Locked stages hide all three.
		if (MonoBehaviourSingleton<GameManager>.Instance.IsEventStage(stageKey))
		{

			if (playerEventStageData.stage.ContainsKey(stageKey))
			{
				int starCount = MonoBehaviourSingleton<DataManager>.Instance.GetStageStarCount(stageKey);
				for (int i = 0; i < MAX_STAGE_STAR_COUNT; i++)
				{
					starImageArray[i].gameObject.SetActive(true);
					starImageArray[i].sprite = i < starCount ? MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.LIGHT_STAR_SPRITE_NAME) : MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.DARK_STAR_SPRITE_NAME);
				}
			}
			else
			{
				for (int i = 0; i < MAX_STAGE_STAR_COUNT; i++)
				{
					starImageArray[i].gameObject.SetActive(false);
				}
			}
		}
		else
		{
			if (playerStageData.stage.ContainsKey(stageKey))
			{
				int starCount = MonoBehaviourSingleton<DataManager>.Instance.GetStageStarCount(stageKey);
				for (int i = 0; i < MAX_STAGE_STAR_COUNT; i++)
				{
					starImageArray[i].gameObject.SetActive(true);
					starImageArray[i].sprite = i < starCount ? MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.LIGHT_STAR_SPRITE_NAME) : MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.DARK_STAR_SPRITE_NAME);
				}
			}
			else
			{
				for (int i = 0; i < MAX_STAGE_STAR_COUNT; i++)
				{
					starImageArray[i].gameObject.SetActive(false);
				}
			}
		}
	}
#endregion 更新UI

	//計算資料
	private void CalculateData()
	{
		// Event stages find their progress group by the master record's type as a string, and
		// normal stages by the area type's integer value as a string. Only the branch taken is
		// overwritten, and the stage record always comes from the daily master data.
		if (MonoBehaviourSingleton<GameManager>.Instance.IsEventStage(stageKey))
		{

			playerEventStageData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Event_Stage().stage_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().stage_data.GetData(stageKey).type.ToString());
		}
		else
		{
			playerStageData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage().stage_data.GetData(((int)MonoBehaviourSingleton<DataManager>.Instance.GetStageAreaType(stageKey)).ToString());
		}

		stageData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().stage_data.GetData(stageKey);
	}

	/// <summary>
	/// Plays the reveal at most once per stage for this player. The stage must be unlocked and
	/// unfinished, and its key must not be in the prefs entry named by the show-ids prefix plus
	/// Player_Uid. The key is stored before the animation starts, so later refreshes skip it.
	/// </summary>
	private void CheckPlayAnimation()
	{
		if (MonoBehaviourSingleton<GameManager>.Instance.IsEventStage(stageKey))
		{

			if (playerEventStageData.stage.ContainsKey(stageKey) && !playerEventStageData.stage.GetData(stageKey).is_finished)
			{
				if (!MonoBehaviourSingleton<GameManager>.Instance.PlayerPerfsContainKey(CONST.Player_Perfs_Key_Stage_Show_Ids + CONST.Player_Uid, stageKey))
				{
					MonoBehaviourSingleton<GameManager>.Instance.SetPlayerPerfsValue(CONST.Player_Perfs_Key_Stage_Show_Ids + CONST.Player_Uid, stageKey);
					StageAnimation();
				}
			}
		}
		else
		{
			if (playerStageData.stage.ContainsKey(stageKey) && !playerStageData.stage.GetData(stageKey).is_finished)
			{
				if (!MonoBehaviourSingleton<GameManager>.Instance.PlayerPerfsContainKey(CONST.Player_Perfs_Key_Stage_Show_Ids + CONST.Player_Uid, stageKey))
				{
					MonoBehaviourSingleton<GameManager>.Instance.SetPlayerPerfsValue(CONST.Player_Perfs_Key_Stage_Show_Ids + CONST.Player_Uid, stageKey);
					StageAnimation();
				}
			}
		}
	}
}
