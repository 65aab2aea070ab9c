/*
 * A popup that plays a timed reveal for a newly obtained guardian. SetInfo reads the guardian id,
 * looks up its character in master data, and fills the voice-actor text, the name image and the
 * voice key. In resets the visuals and waits for asset preloading before opening; OnIn then binds
 * the Spine model, starts a looping blink, and runs TweenAnimation, which ends by showing the
 * confirm button. Clicks on the confirm button or the Spine object go to OnClickFunction, but only
 * the confirm button acts.
 */
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Popup_GetNewGuardian : GamePanel
{
	public GameObject temple_Obj;

	public ParticleSystem light_ParticleSystem;

	public ParticleSystem shine_ParticleSystem;

	public Image white_Image;

	public GameObject final_Obj;

	public ParticleSystem bob_ParticleSystem;

	private string guardian_ID;

	public GameObject spine_Obj;

	public Spine.Unity.SkeletonGraphic guardian_Spine;

	public RawImage guardianName_RawImage;

	public Image guardianNameBG_Image;

	public Text guardianNameEn_Text;

	public Text cvName_Text;

	public GameObject confirm_Btn;

	public GameObject topFrame_Obj;

	public GameObject botFrame_Obj;

	private string voiceKey;

	private Sequence blink_Sequence;

	private void Start()
	{
		EventListener.Get(confirm_Btn).onClick = OnClickFunction;
		EventListener.Get(spine_Obj).onClick = OnClickFunction;
		ElneRo.Utility.GetComponent<Text>(confirm_Btn, "Btn_Text").text = ElneRo.Localization.GetString("016000005");
	}

	public override void SetInfo(params object[] _data)
	{
		confirm_Btn.SetActive(false);
		// The id must be the first argument; a missing value yields an empty string, and the
		// master-data lookups then use that.
		guardian_ID = ElneRo.Utility.LoadString(_data[0], string.Empty);
		string char_id = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().guardian_data.GetData(guardian_ID).char_id;
		cvName_Text.text = "CV：" + ElneRo.Localization.GetString(ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_info_data.GetData(char_id).cv);
		ElneRo.MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterName(char_id, guardianName_RawImage, true, delegate
		{
			guardianName_RawImage.SetNativeSize();
			// The name background keeps its width and is made 28 units taller than the name image,
			// so a 60-high name gives an 88-high background.
			guardianNameBG_Image.GetComponent<RectTransform>().sizeDelta = new Vector2(guardianNameBG_Image.GetComponent<RectTransform>().sizeDelta.x, guardianName_RawImage.GetComponent<RectTransform>().sizeDelta.y + 28f);
		});
		guardianNameEn_Text.text = string.Empty;
		voiceKey = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(char_id).motto_voice_1;
	}

	public override void In()
	{
		ResetAll();
		// The Spine is requested with no target before Preload, and base.In only runs once
		// Preload's callback fires.
		ElneRo.MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadGuardianSpine(guardian_ID, null, false);
		ElneRo.MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(delegate
		{
			base.In();
		});
	}

	protected override void OnIn()
	{
		ElneRo.MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadGuardianSpine(guardian_ID, guardian_Spine, false, delegate
		{
			guardian_Spine.gameObject.SetActive(true);
			guardian_Spine.Initialize(true);
			guardian_Spine.AnimationState.SetAnimation(0, "idle", true);
		});
		// Killing the previous blink first keeps reopened popups from stacking blink loops.
		blink_Sequence.Kill();
		Sequence sequence = DOTween.Sequence();
		blink_Sequence = sequence;
		// The 3–6s delay is drawn once when the sequence is built, so every loop repeats that same
		// delay.
		sequence.AppendInterval(UnityEngine.Random.Range(3f, 6f)).AppendCallback(delegate
		{
			// The blink uses track 1 so the looping idle on track 0 continues underneath.
			guardian_Spine.AnimationState.SetAnimation(1, "eye", false);
		}).SetLoops(-1);
		TweenAnimation();
	}

	/// <summary>
	/// Order: sound and light at 0s, then the temple slides to -1250 after 1.5s. Shine plays at
	/// about 3.35s and the white fades in from 4.35s. At 6.35s the joined fade-out and frame slides
	/// start with the burst, and the voice and confirm button arrive near 8.35s.
	/// </summary>
	private void TweenAnimation()
	{
		Sequence sequence = DOTween.Sequence();
		sequence.PrependCallback(delegate
		{
			ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_sh_un03");
			light_ParticleSystem.Play();
		}).AppendInterval(1.5f).Append(temple_Obj.transform.DOLocalMoveY(-1250f, 0.35f))
			.AppendInterval(1.5f)
			.AppendCallback(delegate
			{
				ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_sh_stu01");
				shine_ParticleSystem.Play();
			})
			.AppendInterval(1f)
			.Append(white_Image.DOColor(new Color(1f, 1f, 1f, 1f), 2f))
			.AppendCallback(delegate
			{
				ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_sh_ga06");
				bob_ParticleSystem.Play();
			})
			.Join(white_Image.DOColor(new Color(1f, 1f, 1f, 0f), 2f))
			.Join(topFrame_Obj.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0f, 0f), 1f))
			.Join(botFrame_Obj.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0f, 0f), 1f))
			.AppendCallback(delegate
			{
				ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayVoice(voiceKey);
				final_Obj.SetActive(true);
				confirm_Btn.SetActive(true);
			});
	}

	/// <summary>
	/// The frames start 500 units off-centre so TweenAnimation can slide them to zero, and the
	/// white starts fully transparent.
	/// </summary>
	private void ResetAll()
	{
		white_Image.gameObject.SetActive(true);
		white_Image.color = new Color(0f, 0f, 0f, 0f);
		topFrame_Obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 500f);
		botFrame_Obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -500f);
		temple_Obj.transform.localPosition = new Vector3(0f, 0f, 0f);
		final_Obj.SetActive(false);
		confirm_Btn.SetActive(false);
	}

	private void OnClickFunction(GameObject btn)
	{
		// Clicks on spine_Obj reach here but match nothing, so they do nothing.
		if (btn == confirm_Btn)
		{
			ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con01");
			blink_Sequence.Kill();
			ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.GetNewGuardian);
			// For this one guardian id, NewStarRating is also called with 0, the current login
			// server id and the login uid, after the popup closes.
			if (guardian_ID == "10147")
			{
				ElneRo.MonoBehaviourSingleton<ElneRo.API>.Instance.NewStarRating(0, ElneRo.MonoBehaviourSingleton<DataManager>.Instance.NowLoginServerId, ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetLogin().uid);
			}
		}
	}
}
