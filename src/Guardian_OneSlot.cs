/*
 * A list card for one guardian: it shows the guardian's art, name, level and lock state from a
 * Guardian_Data record and turns button clicks into callbacks or server requests. SetInfo stores
 * the id and data, then UpdateInfo loads the images and branches into SetUnlocked or SetLocked,
 * and both of those use SetBackgroundColor for the gradient. Start wires three buttons to OnClick.
 * A select click sends a using request, and its success raises onSelected. A release click opens a
 * confirm popup carrying SendUnLock; a successful unlock plays LockOnShow, which ends by marking
 * the record unlocked and re-running UpdateInfo. SetInfo must run before Update, which reads
 * m_Data every frame.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Guardian_OneSlot : MonoBehaviour, ElneRo.IReset
{
	public delegate void SelectDelegate(string id);

	public delegate void UnlockedDelegate(string id);

	public delegate void LevelDelegate(string id, APIClass.Player_Guardian.Guardian_Data data);

	public Guardian_OneSlot.SelectDelegate onSelected;

	public Guardian_OneSlot.UnlockedDelegate onUnlocked;

	public Guardian_OneSlot.LevelDelegate onLevel;

	public GameObject unlocked_Obj;

	public GameObject locked_Obj;

	public GameObject release_Obj;

	public GameObject levelUp_Obj;

	public GameObject select_Obj;

	public GameObject redDot_Obj;

	public UnityEngine.UI.Extensions.Gradient background_Gradient;

	public RawImage char_RawImage;

	public RawImage name_RawImage;

	public Image title_Image;

	public Text level_Text;

	public Text name_Text;

	private string m_ID;

	private APIClass.Player_Guardian.Guardian_Data m_Data;

	private Color orange_1 = new Color(1f, 0.98039216f, 0.76862746f, 1f);

	private Color orange_2 = new Color(1f, 0.60784316f, 0.039215688f, 1f);

	private Color blue_1 = new Color(1f, 0.8666667f, 0.7137255f, 1f);

	private Color blue_2 = new Color(1f, 0.5568628f, 0.6509804f, 1f);

	private Color greycanunlock_1 = new Color(0.24705882f, 0.23921569f, 0.1882353f, 1f);

	private Color greycanunlock_2 = new Color(0.48235294f, 0.8352941f, 1f, 1f);

	private Color greylock_1 = new Color(0.27450982f, 0.27450982f, 0.21568628f, 1f);

	private Color greylock_2 = new Color(0.7647059f, 0.6666667f, 0.64705884f, 1f);

	private Vector2 defaultPosi = new Vector2(-60f, 31f);

	public GameObject mParticle_Obj;

	public Image whiteBack_Image;

	public Image white_Image;

	public Image blueImage;

	public ParticleSystem explosion_Particle;

	public GameObject lightBg_Obj;

	public string Guardian_ID
	{
		get
		{
			return m_ID;
		}
	}

	/// <summary>
	/// The red flag drives only the red dot and is applied after UpdateInfo, so refreshing through
	/// UpdateInfo alone leaves the dot as it was.
	/// </summary>
	public void SetInfo(string id, APIClass.Player_Guardian.Guardian_Data data, bool red)
	{
		m_ID = id;
		m_Data = data;
		UpdateInfo();
		redDot_Obj.SetActive(red);
	}

	private void Update()
	{
		// Hides the unlockable particle once the card scrolls left past -0.3 in world x; otherwise
		// it follows guardian_can_unlock.
		if (base.gameObject.transform.position.x < -0.3f)
		{
			mParticle_Obj.SetActive(false);
		}
		else
		{
			mParticle_Obj.SetActive(m_Data.guardian_can_unlock == 1);
		}
	}

	public void UpdateInfo()
	{
		// The name and art loads are asynchronous; each callback sizes its image to the texture
		// and makes it opaque, undoing the zero alpha that Reset sets.
		ElneRo.MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadGuardian(m_ID, char_RawImage, true, delegate
		{
			char_RawImage.SetNativeSize();
			ElneRo.Utility.SetAlpha(char_RawImage.transform, 1f);
		});
		ElneRo.MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadGuardianName(m_ID, name_RawImage, true, delegate
		{
			name_RawImage.SetNativeSize();
			ElneRo.Utility.SetAlpha(name_RawImage.transform, 1f);
		});
		// Only the last three digits of the numeric id form the key: if LoadInt yields 10147, the
		// key is "147".
		string charResourceKeyInGuardianId = (ElneRo.Utility.LoadInt(m_ID) % 1000).ToString();
		// The art is moved back to its default offset on every refresh, so no earlier placement
		// carries over.
		char_RawImage.transform.localPosition = defaultPosi;
		ElneRo.MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(ENUM.CharDisplayType.narrow, charResourceKeyInGuardianId, char_RawImage);
		bool isUnlockedCondition = m_Data.guardian_unlock == 1;
		title_Image.sprite = ((!isUnlockedCondition) ? ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("guardian_icon_Deified02_tw") : ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("guardian_icon_Deified01_tw"));
		// These overlays are turned on by LockOnShow; hiding them here means a refreshed card
		// never keeps unlock-animation leftovers.
		lightBg_Obj.SetActive(false);
		whiteBack_Image.gameObject.SetActive(false);
		blueImage.gameObject.SetActive(false);
		if (isUnlockedCondition)
		{
			SetUnlocked();
		}
		else
		{
			SetLocked();
		}
	}

	/// <summary>
	/// Clears textures, sprite and alpha so a reused card shows nothing stale until UpdateInfo's
	/// loads finish.
	/// </summary>
	public void Reset()
	{
		char_RawImage.gameObject.SetActive(false);
		name_RawImage.gameObject.SetActive(false);
		char_RawImage.texture = null;
		name_RawImage.texture = null;
		ElneRo.Utility.SetAlpha(char_RawImage.transform, 0f);
		ElneRo.Utility.SetAlpha(name_RawImage.transform, 0f);
		title_Image.sprite = null;
	}

	private void Start()
	{
		// All three buttons share OnClick, which tells them apart by comparing the sender with
		// each field.
		EventListenerScroll.Get(levelUp_Obj).onClick = OnClick;
		EventListenerScroll.Get(select_Obj).onClick = OnClick;
		EventListenerScroll.Get(release_Obj).onClick = OnClick;
	}

	private void SetUnlocked()
	{
		// isUsing picks the select or selected label, the name colour and the gradient pair.
		bool isUsing = m_Data.guardian_using == 1;
		char_RawImage.color = new Color(1f, 1f, 1f, 1f);
		level_Text.text = ElneRo.Localization.GetString("038000005") + m_Data.guardian_lv;
		ElneRo.Utility.GetComponent<Text>(levelUp_Obj, "LevelUp_Text").text = ElneRo.Localization.GetString("038000001");
		Text select_Text = ElneRo.Utility.GetComponent<Text>(select_Obj, "Select_Text");
		Text selected_Text = ElneRo.Utility.GetComponent<Text>(select_Obj, "Selected_Text");
		select_Text.text = ElneRo.Localization.GetString("038000003");
		selected_Text.text = ElneRo.Localization.GetString("038000002");
		select_Text.gameObject.SetActive(!isUsing);
		selected_Text.gameObject.SetActive(isUsing);
		name_Text.text = ElneRo.Localization.GetString(m_ID);
		name_Text.color = ((!isUsing) ? blue_2 : orange_2);
		SetBackgroundColor(isLocked: false, isUsing);
		locked_Obj.SetActive(false);
		unlocked_Obj.SetActive(true);
	}

	private void SetLocked()
	{
		// Locked art is tinted grey and made partly transparent; SetUnlocked and LockOnShow
		// restore full white.
		char_RawImage.color = new Color(0.3137255f, 0.3137255f, 0.3137255f, 0.78431374f);
		Image image = ElneRo.Utility.GetComponent<Image>(release_Obj, "Button_Image");
		// A guardian that can be unlocked gets the release sprite and the particle; otherwise the
		// lock sprite and no particle.
		image.sprite = ((m_Data.guardian_can_unlock == 1) ? ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("guardian_icon_release") : ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("guardian_icon_lock01"));
		mParticle_Obj.SetActive(m_Data.guardian_can_unlock == 1);
		SetBackgroundColor(isLocked: true);
		locked_Obj.SetActive(true);
		unlocked_Obj.SetActive(false);
	}

	/// <summary>
	/// isSelected only matters when unlocked: unlocked and selected uses the orange pair, unlocked
	/// and not selected the blue pair, and locked uses the can-unlock grey pair or the plain locked
	/// grey pair.
	/// </summary>
	private void SetBackgroundColor(bool isLocked, bool isSelected = false)
	{
		background_Gradient.vertex1 = ((!isLocked) ? (isSelected ? orange_1 : blue_1) : ((m_Data.guardian_can_unlock == 1) ? greycanunlock_1 : greylock_1));
		background_Gradient.vertex2 = ((!isLocked) ? (isSelected ? orange_2 : blue_2) : ((m_Data.guardian_can_unlock == 1) ? greycanunlock_2 : greylock_2));
	}

	/// <summary>
	/// A failed request does nothing; errorCode and userData are not read.
	/// </summary>
	private void OnPlayer_Guardian_Using(bool isSuccess, int errorCode, object userData)
	{
		if (isSuccess && onSelected != null)
		{
			onSelected(m_ID);
		}
	}

	private void OnPlayer_Guardian_Unlock(bool isSuccess, int errorCode, object userData)
	{
		if (isSuccess)
		{
			LockOnShow();
		}
	}

	private void OnClick(GameObject obj)
	{
		if (obj == levelUp_Obj)
		{
			ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			if (onLevel != null)
			{
				onLevel(m_ID, m_Data);
			}
		}
		else if (obj == select_Obj)
		{
			ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			// An already-used guardian sends no request, so clicking it only plays the sound.
			if (m_Data.guardian_using == 0)
			{
				ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.Player_Guardian_Using(ElneRo.Utility.LoadInt(m_ID), OnPlayer_Guardian_Using);
			}
		}
		else if (obj == release_Obj)
		{
			ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			if (m_Data.guardian_can_unlock == 1)
			{
				// SendUnLock is handed to the confirm popup as its data, so the unlock request
				// goes out from there rather than on this click.
				object sendDataobj = new UnityEngine.Events.UnityAction(SendUnLock);
				ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.GuardianReleaseConfirm, m_ID, sendDataobj);
				ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.GuardianReleaseConfirm);
			}
		}
	}

	private void SendUnLock()
	{
		ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.Player_Guardian_Unlock(ElneRo.Utility.LoadInt(m_ID), OnPlayer_Guardian_Unlock);
	}

	/// <summary>
	/// Timeline: the white image fades in over 1s, the lock layer is hidden, the white snaps
	/// transparent, and the explosion plays with full-colour art. After 1.5s the blue overlay hides
	/// and the guardian page opens. After another 1.5s onUnlocked fires and the card refreshes,
	/// about 4s in all.
	/// </summary>
	private void LockOnShow()
	{
		blueImage.gameObject.SetActive(true);
		whiteBack_Image.gameObject.SetActive(true);
		Sequence sequence = DOTween.Sequence();
		sequence.Append(white_Image.DOColor(new Color(1f, 1f, 1f, 1f), 1f)).AppendCallback(delegate
		{
			locked_Obj.SetActive(false);
		})
			.Append(white_Image.DOColor(new Color(1f, 1f, 1f, 0f), 0f))
			.AppendCallback(delegate
			{
				explosion_Particle.Play();
				lightBg_Obj.SetActive(true);
				char_RawImage.color = new Color(1f, 1f, 1f, 1f);
			})
			.AppendInterval(1.5f)
			.AppendCallback(delegate
			{
				blueImage.gameObject.SetActive(false);
				ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Guardian_Main>(ENUM.GamePanelType.Guardian, ENUM.PanelType.Main).turnToGetPage(m_ID);
			})
			.AppendInterval(1.5f)
			.AppendCallback(delegate
			{
				if (onUnlocked != null)
				{
					onUnlocked(m_ID);
				}
				// Setting the flag locally lets UpdateInfo take the SetUnlocked branch without
				// fetching new data, and UpdateInfo also hides the overlays this sequence turned
				// on.
				m_Data.guardian_unlock = 1;
				UpdateInfo();
			});
	}
}
