/*
 * Runs the animated reveal of a gacha draw: a shrine zoom, a rope the player drags, optional
 * portent scenes chosen from the drawn rewards, and one egg per reward that spirals out to its
 * place on screen. SetInfo stores the reward list and gacha data, and LoadAssetData resets the
 * scene through AnimationInit, preloads textures and unit heads, then starts AnimationStep1. Each
 * step is a DOTween sequence whose last callback starts the next step. One-shot steps are kept by
 * key in animationList so the skip button can complete them with their callbacks, while endless
 * loops live in loopAnimationList until AnimationInit, RemoveSequence or OnOut kills them. The
 * shared flags isSkip, isOpen, showCount and inShow decide which branch each callback takes.
 */
using ElneRo;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class GachaShow_Main : GamePanel
{
	/// <summary>
	/// Static, so every instance shares it; in this class it is only set, to true, in
	/// AnimationInit.
	/// </summary>
	public static bool isNewUnitShowEnd = true;

	public GameObject gachaEgg_obj;

	public RectTransform cloudRoot_obj;

	public RectTransform temple_obj;

	public GameObject templeWave_obj;

	public GameObject templeNormal_obj;

	public RectTransform torii_obj;

	public GameObject toriiWave_obj;

	public GameObject toriiNormal_obj;

	public GameObject shakeTip_obj;

	public GameObject finger_root;

	public GameObject ropeRoot_obj;

	/// <summary>
	/// Filled by SetRope from _rope.GenerateRope; the bells hang from one of its segments.
	/// </summary>
	private GameObject[] _ropeList;

	public GameObject[] bells_obj;

	public RectTransform Portent1_obj;

	public RectTransform mark_obj;

	public GameObject talk1_obj;

	public RectTransform Unit1_root;

	public RectTransform Unit2_root;

	public GameObject tap_obj;

	public GameObject additional_obj;

	public GameObject finishUI_obj;

	public GameObject skip_btn;

	public GameObject oneGacha_btn;

	public GameObject tenGacha_btn;

	public GameObject close_btn;

	public GameObject open_btn;

	/// <summary>
	/// Flowers 0–4 slide and spin in Flower2Animation, and 5–9 only spin in Flower1Animation;
	/// AnimationInit resets the positions of 0–4 only.
	/// </summary>
	public RectTransform[] portentFlowers_obj = new RectTransform[10];

	public RectTransform[] Units1_obj = new RectTransform[8];

	public RectTransform[] Units2_obj = new RectTransform[8];

	/// <summary>
	/// One entry per drawn reward. Its length sets gachaCount, the number of eggs spawned and the
	/// showCount target, so SetInfo must fill it before LoadAssetData loops over it.
	/// </summary>
	private APIClass.Gacha_Draw.Draw_List[] rewardList;

	private APIClass.Gacha_List.Gacha_List_Data gachaListData;

	private List<GameObject> gachaEggList = new List<GameObject>();

	/// <summary>
	/// Slots 0–9 form a ring of eggs going clockwise from the top, and slot 10 is the centre.
	/// MoveToPos and skipEggAnimation use an egg's index as its slot.
	/// </summary>
	private readonly Vector3[] eggPosList = new Vector3[11]
	{
		new Vector3(0f, 390f, 0f),
		new Vector3(275.5f, 315.5f, 0f),
		new Vector3(435.5f, 120.5f, 0f),
		new Vector3(435.5f, -120.5f, 0f),
		new Vector3(275.5f, -315.5f, 0f),
		new Vector3(0f, -390f, 0f),
		new Vector3(-275.5f, -315.5f, 0f),
		new Vector3(-435.5f, -120.5f, 0f),
		new Vector3(-435.5f, 120.5f, 0f),
		new Vector3(-275.5f, 315.5f, 0f),
		new Vector3(0f, 0f, 0f)
	};

	public Image tipBg_image;

	public Text tip_text;

	public Text additional_text;

	public RawImage light1_rawImage;

	public RawImage light2_rawImage;

	public Image arrowLeft_image;

	public Image arrowRight_image;

	public Image portentText1_image;

	public Image portentText2_image;

	public Image fog_image;

	public RopeSystem _rope;

	public RopeDrag _drag;

	/// <summary>
	/// Local offsets for bells_obj[i] once it is parented to a rope segment, one per bell, so
	/// bells_obj may hold at most three bells.
	/// </summary>
	private readonly Vector3[] bellsNewPos = new Vector3[3]
	{
		new Vector3(25f, 40f, 0f),
		new Vector3(-32f, 9f, 0f),
		new Vector3(13f, -9f, 0f)
	};

	/// <summary>
	/// Holds one-shot step sequences by key. CheckNewSequence stores only the first sequence for
	/// each key, and CompleteSequence finishes the stored ones and then clears the dictionary.
	/// </summary>
	private Dictionary<string, Sequence> animationList = new Dictionary<string, Sequence>();

	/// <summary>
	/// Endless loops by key. Several methods use Add directly, which throws on a duplicate key, so
	/// these methods rely on AnimationInit clearing the dictionary before each run.
	/// </summary>
	private Dictionary<string, Sequence> loopAnimationList = new Dictionary<string, Sequence>();

	/// <summary>
	/// Index into the gacha list from GameAPI; it is passed to the retry buttons and used by the
	/// close button to open the series info.
	/// </summary>
	private int gachaIndex;

	private Color lightAlphaMax = new Color(1f, 1f, 1f, 1f);

	private Color lightAlphaMin = new Color(1f, 1f, 1f, 0f);

	/// <summary>
	/// Chance of the first portent as used in CheckShowOnePortent.
	/// </summary>
	private int onePortentPercent = 35;

	private float m_Duration = 3f;

	private float tip_Duration = 1f;

	private float light_duration = 1f;

	readonly string GACHAEGG_ITEM_TAG = "gachaEggItem";

	public int openIndex;

	/// <summary>
	/// Static and shared between instances. While it is set, new step sequences are completed at
	/// once and the egg methods jump to their final layout.
	/// </summary>
	public static bool isSkip = false;

	public int gachaCount = 1;

	private bool isOpen = false;

	/// <summary>
	/// When this is set at OnOut, the player's unit list is requested again and the flag is
	/// cleared.
	/// </summary>
	public bool isUpdateUnit;

	public ParticleSystem rShine_Particle;

	public ParticleSystem srShine_Particle;

	public ParticleSystem ssrShine_Particle;

	/// <summary>
	/// True from the moment eggs are spawned until checkEnd finds every egg open.
	/// </summary>
	public bool inShow;

	public bool inSingleOpen;

	/// <summary>
	/// Number of eggs already launched by ShowEgg; it is reset to 0 in AnimationInit and compared
	/// with rewardList.Length to tell whether every egg is out.
	/// </summary>
	public int showCount;

	/// <summary>
	/// All four buttons share one handler, which branches on the sender.
	/// </summary>
	private void Start()
	{
		EventListener.Get(skip_btn).onClick = OnClickFunction;
		EventListener.Get(close_btn).onClick = OnClickFunction;
		EventListener.Get(open_btn).onClick = OnClickFunction;
		EventListener.Get(tap_obj).onClick = OnClickFunction;
	}

	private void Update()
	{
		// Hides the drag prompts as soon as a drag begins, so they do not wait for
		// AnimationStep2's first callback.
		if (_drag.dragging)
		{
			shakeTip_obj.SetActive(false);
			arrowLeft_image.gameObject.SetActive(false);
			arrowRight_image.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Sets the localized labels, then starts loading. base.In is called only from the preload
	/// callback in LoadAssetData, after the assets are ready.
	/// </summary>
	public override void In()
	{
		Utility.GetComponent<Text>(oneGacha_btn, "Btn_Text").text = Localization.GetString("023000010");
		Utility.GetComponent<Text>(tenGacha_btn, "Btn_Text").text = Localization.GetString("023000011");
		Utility.GetComponent<Text>(skip_btn, "Text").text = Localization.GetString("009000030");
		Utility.GetComponent<Text>(talk1_obj, "TalkBg_Image/Talk_Text").text = Localization.GetString("023000026");
		tip_text.text = Localization.GetString("023000027");
		LoadAssetData();
	}

	/// <summary>
	/// Tears the show down: loops are killed with complete set, light textures are released, eggs
	/// are reset and returned to the pool, and unused assets are unloaded. loopAnimationList itself
	/// is not cleared here; AnimationInit clears it on the next load.
	/// </summary>
	protected override void OnOut()
	{
		openIndex = 0;
		foreach (string key in loopAnimationList.Keys)
		{
			loopAnimationList[key].Kill(true);
		}
		light1_rawImage.texture = null;
		light2_rawImage.texture = null;
		foreach (GameObject gachaEgg in gachaEggList)
		{
			// Each Egg_Slot is reset before the pool takes the whole list back.
			gachaEgg.GetComponent<Egg_Slot>().Reset();
		}
		PoolManager.Instance.DespawnList(GACHAEGG_ITEM_TAG, gachaEggList);
		Resources.UnloadUnusedAssets();
		if (isUpdateUnit)
		{
			GameAPI.Instance.Player_Unit(null, true);
			isUpdateUnit = false;
		}
	}

	/// <summary>
	/// A single argument goes to OpenGacha. Otherwise the arguments are the draw results, the gacha
	/// list entry, the gacha index and a reload flag, in that order.
	/// </summary>
	public override void SetInfo(params object[] _data)
	{
		if (_data.Length == 1)
		{
			OpenGacha(Utility.LoadInt(_data[0]));
		}
		else
		{
			rewardList = (APIClass.Gacha_Draw.Draw_List[])_data[0];
			gachaListData = (APIClass.Gacha_List.Gacha_List_Data)_data[1];
			gachaCount = rewardList.Length;
			Utility.GetComponent<Text>(tap_obj, "Tap_Text").text = Localization.GetString("023000028");
			tap_obj.SetActive(false);
			gachaIndex = Utility.LoadInt(_data[2]);
			// The draw is charged to the free count first and to the daily limit otherwise, and a
			// count of -1 is skipped. Example with gachaCount 10: a free count of 10 becomes 0; a
			// free count of 3 falls through to a limit count of 12, which becomes 2.
			if (gachaListData.daily_free_last_count != -1 && gachaListData.daily_free_last_count >= gachaCount)
			{
				APIClass.Gacha_List.Gacha_List_Data gacha_List_Data = gachaListData;
				gacha_List_Data.daily_free_last_count -= gachaCount;
			}
			else if (gachaListData.daily_limit_last_count != -1 && gachaListData.daily_limit_last_count >= gachaCount)
			{
				APIClass.Gacha_List.Gacha_List_Data gacha_List_Data = gachaListData;
				gacha_List_Data.daily_limit_last_count -= gachaCount;
			}
			// When the fourth argument is true, the whole animation restarts from here as well as
			// through In.
			if (Utility.LoadBool(_data[3], false))
			{
				LoadAssetData();
			}
		}
		// The server marks missing extra text with the literal string "null", not a null
		// reference.
		if (gachaListData.additional_text == "null")
		{
			additional_obj.gameObject.SetActive(false);
		}
		else
		{
			additional_obj.gameObject.SetActive(true);
			additional_text.text = Localization.GetString(gachaListData.additional_text);
		}
	}

	/// <summary>
	/// AnimationInit runs first, so the scene is back at its start layout before any loads are
	/// queued. Both light images load the same texture and are hidden once it arrives.
	/// </summary>
	private void LoadAssetData()
	{
		AnimationInit();
		AssetBundleManager.Instance.LoadUI("gachaEffect_bg", light1_rawImage, isCache: true, delegate
		{
			light1_rawImage.gameObject.SetActive(value: false);
		});
		AssetBundleManager.Instance.LoadUI("gachaEffect_bg", light2_rawImage, isCache: true, delegate
		{
			light2_rawImage.gameObject.SetActive(value: false);
		});
		for (int i = 0; i < rewardList.Length; i++)
		{
			// Only Unit rewards need their character heads preloaded.
			if (DataManager.Instance.GetRewardType(rewardList[i].reward_type) == ENUM.GACHA_REWARD_TYPE.Unit)
			{
				AssetBundleManager.Instance.LoadCharacterHead((string)rewardList[i].reward_id);
			}
		}
		// The animation and the panel's base In start only after every queued load has finished.
		AssetBundleManager.Instance.Preload(delegate
		{
			AnimationStep1();
			base.In();
		});
	}

	/// <summary>
	/// Always returns a new sequence. It is registered only when the key is unused and no skip is
	/// in progress, so sequences made while CompleteSequence is running never change animationList
	/// during its loop; CheckSkipSequence finishes those instead.
	/// </summary>
	private Sequence CheckNewSequence(string key)
	{
		Sequence sequence = DOTween.Sequence();
		if (!animationList.ContainsKey(key) && !isSkip)
		{
			animationList.Add(key, sequence);
		}
		return sequence;
	}

	/// <summary>
	/// Over m_Duration (3 s) the clouds, temple and torii zoom with OutQuint while the fog fades
	/// in. A captured float drives the fog because the alpha is set through SetAlpha on its
	/// transform. Then the normal art switches to the wave art, and 0.25 s later the tip appears.
	/// </summary>
	private void AnimationStep1()
	{
		float alpha = 0f;
		AudioManager.Instance.PlayEffect("sys_sh_ga02");
		Sequence sequence = CheckNewSequence("Animation1Sequence");
		sequence.Append(cloudRoot_obj.DOAnchorPosY(-27f, m_Duration).SetEase(Ease.OutQuint)).Join(temple_obj.DOAnchorPosY(1027.8f, m_Duration).SetEase(Ease.OutQuint)).Join(temple_obj.DOScale(new Vector3(2.5f, 2.5f, 1f), m_Duration)
			.SetEase(Ease.OutQuint))
			.Join(torii_obj.DOAnchorPosY(3500f, m_Duration).SetEase(Ease.OutQuint))
			.Join(torii_obj.DOScale(10f, m_Duration).SetEase(Ease.OutQuint))
			.Join(DOTween.To(() => alpha, delegate(float x)
			{
				alpha = x;
			}, 1f, m_Duration).OnUpdate(delegate
			{
				fog_image.transform.SetAlpha(alpha);
			}))
			.AppendCallback(delegate
			{
				templeWave_obj.SetActive(value: true);
				templeNormal_obj.SetActive(value: false);
				toriiWave_obj.SetActive(value: true);
				toriiNormal_obj.SetActive(value: false);
			})
			.AppendInterval(0.25f)
			.AppendCallback(delegate
			{
				ShowTip();
			});
	}

	private void ShowTip()
	{
		Sequence sequence = CheckNewSequence("tipSequence");
		// The prepended callback registers AnimationStep2 as the drag listener and builds the
		// rope, so the rope exists before the player can pull it. The tip background then widens
		// from the 78 set in AnimationInit to 751 over one second.
		sequence.PrependCallback(delegate
		{
			_drag.RegisterListener(AnimationStep2);
			SetRope();
			shakeTip_obj.SetActive(value: true);
			arrowLeft_image.gameObject.SetActive(value: true);
			arrowRight_image.gameObject.SetActive(value: true);
		}).Append(tipBg_image.GetComponent<RectTransform>().DOSizeDelta(new Vector2(751f, 129f), tip_Duration).SetEase(Ease.OutQuart));
		TipAnimation();
	}

	/// <summary>
	/// Every bell is parented to the fourth-from-last rope segment, so the rope needs at least four
	/// segments.
	/// </summary>
	private void SetRope()
	{
		_ropeList = _rope.GenerateRope();
		for (int i = 0; i < bells_obj.Length; i++)
		{
			bells_obj[i].transform.SetParent(_ropeList[_ropeList.Length - 4].transform);
			bells_obj[i].transform.localPosition = bellsNewPos[i];
		}
	}

	/// <summary>
	/// The finger rocks between +42° and -42°, one second each way, and both arrows pulse to alpha
	/// 0.2 and back, all endlessly. The keys are added with Add, which throws if they already
	/// exist.
	/// </summary>
	private void TipAnimation()
	{
		Sequence sequence = DOTween.Sequence();
		sequence.Append(finger_root.transform.DOLocalRotate(new Vector3(0f, 0f, 42f), tip_Duration).SetEase(Ease.InQuart)).Append(finger_root.transform.DOLocalRotate(new Vector3(0f, 0f, -42f), tip_Duration).SetEase(Ease.InQuart)).SetLoops(-1);
		Sequence sequence2 = DOTween.Sequence();
		sequence2.Append(arrowLeft_image.DOColor(new Color(1f, 1f, 1f, 0.2f), tip_Duration)).Join(arrowRight_image.DOColor(new Color(1f, 1f, 1f, 0.2f), tip_Duration)).Append(arrowLeft_image.DOColor(new Color(1f, 1f, 1f, 1f), tip_Duration))
			.Join(arrowRight_image.DOColor(new Color(1f, 1f, 1f, 1f), tip_Duration))
			.SetLoops(-1);
		loopAnimationList.Add("fingerSequence", sequence);
		loopAnimationList.Add("arrowSequence", sequence2);
	}

	/// <summary>
	/// Called by the drag listener once the rope is pulled. It shows the lights at once, sets
	/// startRecover after 0.5 s, and goes on to AnimationStep3 0.2 s after that.
	/// </summary>
	public void AnimationStep2()
	{
		Sequence sequence = CheckNewSequence("Animation2Sequence");
		sequence.PrependCallback(delegate
		{
			shakeTip_obj.SetActive(value: false);
			arrowLeft_image.gameObject.SetActive(value: false);
			arrowRight_image.gameObject.SetActive(value: false);
			light1_rawImage.gameObject.SetActive(value: true);
			light2_rawImage.gameObject.SetActive(value: true);
			LightAnimation();
			AudioManager.Instance.PlayEffect("bat_ma_li03");
		}).AppendInterval(0.5f).AppendCallback(delegate
		{
			if (!_drag.startRecover)
			{
				_drag.startRecover = true;
			}
		})
			.AppendInterval(0.2f)
			.AppendCallback(delegate
			{
				AnimationStep3();
			});
		CheckSkipSequence(sequence);
	}

	/// <summary>
	/// Cross-fades the two light images, light1 up while light2 goes down and then the reverse, one
	/// second per half, and yoyo makes it play back and forth. If the key already exists, the new
	/// sequence is still created and plays, but it is not stored.
	/// </summary>
	private void LightAnimation()
	{
		Sequence sequence = DOTween.Sequence();
		sequence.Append(light1_rawImage.DOColor(lightAlphaMax, light_duration)).Join(light2_rawImage.DOColor(lightAlphaMin, light_duration)).Append(light1_rawImage.DOColor(lightAlphaMin, light_duration))
			.Join(light2_rawImage.DOColor(lightAlphaMax, light_duration))
			.SetLoops(-1, LoopType.Yoyo);
		if (!loopAnimationList.ContainsKey("lightEffectSequence"))
		{
			loopAnimationList.Add("lightEffectSequence", sequence);
		}
	}

	/// <summary>
	/// Order of checks: the first portent (forced or random), else the second portent if any reward
	/// reaches talent 12, else straight to the eggs.
	/// </summary>
	private void AnimationStep3()
	{
		if (CheckShowOnePortent())
		{
			PortentOne();
		}
		else if (CheckShowPortent(12))
		{
			PortentTwo();
		}
		else
		{
			ShowGachaEggAnimaiton();
		}
	}

	/// <summary>
	/// Portent1 starts at x -2500 (from AnimationInit), slides to 0 while fading in, the speech
	/// bubble pops in, and after a second it all slides to 2500 and fades. The last callback then
	/// makes the same talent-12 choice as AnimationStep3.
	/// </summary>
	private void PortentOne()
	{
		float alpha = 0f;
		float alpha2 = 1f;
		Portent1_obj.gameObject.SetActive(value: true);
		Sequence sequence = CheckNewSequence("PortentOneSequence");
		sequence.PrependCallback(delegate
		{
			AudioManager.Instance.PlayEffect("sys_sh_ga05");
			Portent1_obj.SetAlpha(0f);
			Flower1Animation();
		}).Append(Portent1_obj.DOAnchorPosX(0f, 1f).SetEase(Ease.OutExpo)).Join(DOTween.To(() => alpha, delegate(float x)
		{
			alpha = x;
		}, 1f, 0.25f).SetEase(Ease.OutBack).OnUpdate(delegate
		{
			Portent1_obj.SetAlpha(alpha);
		}))
			.AppendCallback(delegate
			{
				Flower2Animation();
			})
			.Join(talk1_obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.OutBack))
			.AppendInterval(1f)
			.Append(talk1_obj.transform.DOScale(new Vector3(0f, 0f, 0f), 0.25f).SetEase(Ease.InBack))
			.Join(Portent1_obj.DOAnchorPosX(2500f, 1f).SetEase(Ease.OutExpo))
			.Join(DOTween.To(() => alpha2, delegate(float x)
			{
				alpha2 = x;
			}, 0f, 0.25f).SetEase(Ease.OutBack).OnUpdate(delegate
			{
				Portent1_obj.SetAlpha(alpha2);
			}))
			.AppendCallback(delegate
			{
				Portent1_obj.gameObject.SetActive(value: false);
				if (CheckShowPortent(12))
				{
					PortentTwo();
				}
				else
				{
					ShowGachaEggAnimaiton();
				}
			});
		CheckSkipSequence(sequence);
	}

	/// <summary>
	/// Flowers 5–9 each spin -360° per second, endlessly and linearly.
	/// </summary>
	private void Flower1Animation()
	{
		Sequence sequence = DOTween.Sequence();
		sequence.Append(portentFlowers_obj[5].DORotate(new Vector3(0f, 0f, -360f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear)).Join(portentFlowers_obj[6].DORotate(new Vector3(0f, 0f, -360f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear)).Join(portentFlowers_obj[7].DORotate(new Vector3(0f, 0f, -360f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear))
			.Join(portentFlowers_obj[8].DORotate(new Vector3(0f, 0f, -360f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear))
			.Join(portentFlowers_obj[9].DORotate(new Vector3(0f, 0f, -360f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear))
			.SetLoops(-1);
		loopAnimationList.Add("flowerRot1Sequence", sequence);
	}

	/// <summary>
	/// Flowers 0–4 slide to x -1200 over 1, 4, 1, 3 and 2 seconds and restart from the positions
	/// they held when the sequence was built, while spinning +360° per second. The sequence ends
	/// with the slowest tween, so the faster flowers wait at -1200 until the 4 s loop restarts.
	/// </summary>
	private void Flower2Animation()
	{
		Sequence sequence = DOTween.Sequence();
		Sequence sequence2 = DOTween.Sequence();
		sequence.Append(portentFlowers_obj[0].DOAnchorPosX(-1200f, 1f)).Join(portentFlowers_obj[1].DOAnchorPosX(-1200f, 4f)).Join(portentFlowers_obj[2].DOAnchorPosX(-1200f, 1f))
			.Join(portentFlowers_obj[3].DOAnchorPosX(-1200f, 3f))
			.Join(portentFlowers_obj[4].DOAnchorPosX(-1200f, 2f))
			.SetLoops(-1, LoopType.Restart);
		sequence2.Append(portentFlowers_obj[0].DORotate(new Vector3(0f, 0f, 360f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear)).Join(portentFlowers_obj[1].DORotate(new Vector3(0f, 0f, 360f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear)).Join(portentFlowers_obj[2].DORotate(new Vector3(0f, 0f, 360f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear))
			.Join(portentFlowers_obj[3].DORotate(new Vector3(0f, 0f, 360f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear))
			.Join(portentFlowers_obj[4].DORotate(new Vector3(0f, 0f, 360f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear))
			.SetLoops(-1);
		loopAnimationList.Add("flowerMoveSequence", sequence);
		loopAnimationList.Add("flowerRot2Sequence", sequence2);
	}

	/// <summary>
	/// Unit1_root rises to y 454 and fades in over 0.5 s, then starts hopping. 0.8 s later the show
	/// goes up to the talent-13 mark if any reward reaches 13, or else the units leave.
	/// </summary>
	private void PortentTwo()
	{
		float alpha = 0f;
		Sequence sequence = CheckNewSequence("PortentTwoSequence");
		AudioManager.Instance.PlayEffect("sys_sh_ga05");
		sequence.Append(Unit1_root.DOAnchorPosY(454f, 0.5f)).Join(DOTween.To(() => alpha, delegate(float x)
		{
			alpha = x;
		}, 1f, 0.5f).SetEase(Ease.OutBack).OnUpdate(delegate
		{
			Unit1_root.transform.SetAlpha(alpha);
		}))
			.AppendCallback(delegate
			{
				Units1JumpAnimation(30f, 0.6f);
			})
			.AppendInterval(0.8f)
			.AppendCallback(delegate
			{
				if (CheckShowPortent(13))
				{
					SR_To_SSR_Animation();
				}
				else
				{
					Units1MoveOutAnimation();
				}
			});
		CheckSkipSequence(sequence);
	}

	/// <summary>
	/// The text stamps in, the units are mirrored by setting the x scale to -1 so they face the way
	/// they leave, then the group slides to x -1385 over 3 s while it fades out over 2 s, after
	/// which the eggs appear.
	/// </summary>
	private void Units1MoveOutAnimation()
	{
		float alpha = 1f;
		Sequence sequence = CheckNewSequence("Units1MoveOutSequence");
		sequence.Append(portentText1_image.DOColor(new Color(1f, 1f, 1f, 1f), 0.25f)).Join(portentText1_image.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetEase(Ease.OutBounce))
			.AppendInterval(0.2f)
			.AppendCallback(delegate
			{
				ChangeUnitsDir(Units1_obj, new Vector3(-1f, 1f, 1f));
			})
			.Append(Unit1_root.DOAnchorPosX(-1385f, 3f).SetEase(Ease.OutQuint))
			.Join(DOTween.To(() => alpha, delegate(float x)
			{
				alpha = x;
			}, 0f, 2f).SetEase(Ease.OutBack).OnUpdate(delegate
			{
				Unit1_root.transform.SetAlpha(alpha);
			}))
			.Join(portentText1_image.DOColor(new Color(1f, 1f, 1f, 0f), 2f))
			.AppendCallback(delegate
			{
				ShowGachaEggAnimaiton();
			});
		CheckSkipSequence(sequence);
	}

	/// <summary>
	/// Stops Unit1's hop loop, then fades the mark in and stretches its y scale from the 0.8 set in
	/// AnimationInit to 1, and after a second moves on to PortentThree.
	/// </summary>
	private void SR_To_SSR_Animation()
	{
		float alpha = 0f;
		Sequence sequence = CheckNewSequence("markSequence");
		sequence.PrependCallback(delegate
		{
			RemoveSequence("Jump1Sequence");
			mark_obj.gameObject.SetActive(value: true);
		}).Append(DOTween.To(() => alpha, delegate(float x)
		{
			alpha = x;
		}, 1f, 0.25f).SetEase(Ease.OutBack).OnUpdate(delegate
		{
			mark_obj.transform.SetAlpha(alpha);
		}))
			.Join(mark_obj.DOScaleY(1f, 0.2f).SetEase(Ease.OutElastic))
			.AppendInterval(1f)
			.AppendCallback(delegate
			{
				PortentThree();
			});
		CheckSkipSequence(sequence);
	}

	/// <summary>
	/// Unit2_root slides in from x -1385 to 0 and fades in. Units2 starts hopping, Units1 hops
	/// again 0.3 s later (its loop was removed in SR_To_SSR_Animation, so it is registered anew),
	/// and 1.5 s after that both groups leave.
	/// </summary>
	private void PortentThree()
	{
		float alpha = 0f;
		Sequence sequence = CheckNewSequence("PortentThreeSequence");
		sequence.PrependCallback(delegate
		{
			AudioManager.Instance.PlayEffect("sys_sh_ga05");
			mark_obj.gameObject.SetActive(value: false);
		}).Append(Unit2_root.DOAnchorPosX(0f, 0.5f).SetEase(Ease.OutQuint)).Join(DOTween.To(() => alpha, delegate(float x)
		{
			alpha = x;
		}, 1f, 0.5f).SetEase(Ease.OutBack).OnUpdate(delegate
		{
			Unit2_root.transform.SetAlpha(alpha);
		}))
			.Join(portentText2_image.DOColor(new Color(1f, 1f, 1f, 1f), 0.25f))
			.Join(portentText2_image.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.OutBounce))
			.AppendCallback(delegate
			{
				Units2JumpAnimation(30f, 0.6f);
			})
			.AppendInterval(0.3f)
			.AppendCallback(delegate
			{
				Units1JumpAnimation(30f, 0.6f);
			})
			.AppendInterval(1.5f)
			.AppendCallback(delegate
			{
				Units2MoveOutAnimation();
			});
		CheckSkipSequence(sequence);
	}

	/// <summary>
	/// Each loop hops from the current local position to a point 10 units higher with one jump of
	/// the given power, then restarts from the start. Only the first sequence per key is stored, so
	/// only that one can be removed by key.
	/// </summary>
	private void Units1JumpAnimation(float jump_power, float duration)
	{
		Sequence sequence = DOTween.Sequence();
		sequence.Append(Unit1_root.DOLocalJump(new Vector3(Unit1_root.localPosition.x, Unit1_root.localPosition.y + 10f, Unit1_root.localPosition.z), jump_power, 1, duration).SetEase(Ease.Linear)).SetLoops(-1);
		if (!loopAnimationList.ContainsKey("Jump1Sequence"))
		{
			loopAnimationList.Add("Jump1Sequence", sequence);
		}
	}

	private void Units2JumpAnimation(float jump_power, float duration)
	{
		Sequence sequence = DOTween.Sequence();
		sequence.Append(Unit2_root.DOLocalJump(new Vector3(Unit2_root.localPosition.x, Unit2_root.localPosition.y + 10f, Unit2_root.localPosition.z), jump_power, 1, duration).SetEase(Ease.Linear)).SetLoops(-1);
		if (!loopAnimationList.ContainsKey("Jump2Sequence"))
		{
			loopAnimationList.Add("Jump2Sequence", sequence);
		}
	}

	/// <summary>
	/// Both groups are mirrored and slide out together. The two fade tweens write the same captured
	/// alpha, and since they share a duration and an ease they produce the same values. Both hop
	/// loops are removed before the eggs appear.
	/// </summary>
	private void Units2MoveOutAnimation()
	{
		float alpha = 1f;
		Sequence sequence = CheckNewSequence("Units2MoveOutSequence");
		sequence.PrependCallback(delegate
		{
			ChangeUnitsDir(Units1_obj, new Vector3(-1f, 1f, 1f));
			ChangeUnitsDir(Units2_obj, new Vector3(-1f, 1f, 1f));
		}).Append(Unit1_root.DOAnchorPosX(-1385f, 3f)).Join(DOTween.To(() => alpha, delegate(float x)
		{
			alpha = x;
		}, 0f, 2f).SetEase(Ease.OutBack).OnUpdate(delegate
		{
			Unit1_root.transform.SetAlpha(alpha);
		}))
			.Join(Unit2_root.DOAnchorPosX(-1385f, 3f))
			.Join(DOTween.To(() => alpha, delegate(float x)
			{
				alpha = x;
			}, 0f, 2f).SetEase(Ease.OutBack).OnUpdate(delegate
			{
				Unit2_root.transform.SetAlpha(alpha);
			}))
			.Join(portentText2_image.DOColor(new Color(1f, 1f, 1f, 0f), 2f))
			.AppendCallback(delegate
			{
				RemoveSequence("Jump1Sequence");
				RemoveSequence("Jump2Sequence");
				ShowGachaEggAnimaiton();
			});
		CheckSkipSequence(sequence);
	}

	/// <summary>
	/// The tap prompt fades in over one second and then fades back and forth endlessly.
	/// </summary>
	private void ShowTapAnimation()
	{
		AudioManager.Instance.PlayEffect("sys_sh_ga04");
		float alpha = 0f;
		tap_obj.SetActive(value: true);
		Sequence sequence = DOTween.Sequence();
		sequence.Append(DOTween.To(() => alpha, delegate(float x)
		{
			alpha = x;
		}, 1f, tip_Duration).SetEase(Ease.OutBack).OnUpdate(delegate
		{
			tap_obj.transform.SetAlpha(alpha);
		})).SetLoops(-1, LoopType.Yoyo);
		if (!loopAnimationList.ContainsKey("tapSequence"))
		{
			loopAnimationList.Add("tapSequence", sequence);
		}
	}

	/// <summary>
	/// Brings eggs in one after another: each egg rises to y 390, scales to 1 and fades in over 0.4
	/// s, then calls this for the next index. After egg 9 all ten eggs start MoveToPos from slot 0,
	/// so at least ten eggs must exist.
	/// </summary>
	public void EggMoveIn(int index)
	{
		float alpha = 0f;
		if (isSkip)
		{
			skipEggAnimation();
			return;
		}
		Sequence sequence = DOTween.Sequence();
		sequence.PrependCallback(delegate
		{
			gachaEggList[index].SetActive(value: true);
		}).Append(gachaEggList[index].GetComponent<RectTransform>().DOLocalMoveY(390f, 0.4f).SetEase(Ease.OutExpo)).Join(gachaEggList[index].transform.DOScale(new Vector3(1f, 1f, 1f), 0.4f))
			.Join(DOTween.To(() => alpha, delegate(float x)
			{
				alpha = x;
			}, 1f, 0.3f).SetEase(Ease.OutBack).OnUpdate(delegate
			{
				gachaEggList[index].transform.SetAlpha(alpha);
			}))
			.AppendCallback(delegate
			{
				if (index == 9)
				{
					for (int i = 0; i < 10; i++)
					{
						MoveToPos(i, 0);
					}
				}
				else
				{
					int nextindex = index + 1;
					EggMoveIn(nextindex);
				}
			});
	}

	/// <summary>
	/// Steps one egg through slots 0, 1, …, obj_index at 0.1 s per hop. For example, egg 3 visits
	/// slots 0, 1, 2 and 3 in 0.4 s. Egg 9 arriving pops the centre egg when there are more than
	/// nine eggs, and egg 8 arriving shows the open prompt unless an egg is already open.
	/// </summary>
	public void MoveToPos(int obj_index, int index)
	{
		if (isSkip)
		{
			skipEggAnimation();
			return;
		}
		Sequence sequence = DOTween.Sequence();
		sequence.Append(gachaEggList[obj_index].GetComponent<RectTransform>().DOLocalMove(eggPosList[index], 0.1f).SetEase(Ease.OutExpo)).AppendCallback(delegate
		{
			if (obj_index == index)
			{
				if (gachaEggList.Count > 9 && index == 9)
				{
					ShowOneGachaAnimation(10);
				}
				else if (index == 8 && !isOpen)
				{
					open_btn.SetActive(value: true);
					ShowTapAnimation();
					skip_btn.SetActive(value: false);
				}
			}
			else
			{
				int nextindex = index + 1;
				MoveToPos(obj_index, nextindex);
			}
		});
	}

	/// <summary>
	/// An index past the end of the list returns at once. The egg bounces to full scale and fades
	/// in over a second, and for index 0 (single draw) or 10 (centre egg) the open prompt follows.
	/// </summary>
	public void ShowOneGachaAnimation(int index)
	{
		float alpha = 0f;
		int tempIndex = index;
		if (tempIndex >= gachaEggList.Count)
		{
			return;
		}
		if (isSkip)
		{
			skipEggAnimation();
			return;
		}
		Sequence sequence = DOTween.Sequence();
		sequence.PrependCallback(delegate
		{
			gachaEggList[tempIndex].SetActive(value: true);
		}).Append(gachaEggList[tempIndex].transform.DOScale(new Vector3(1f, 1f, 1f), 1f).SetEase(Ease.OutBounce))
			.Join(DOTween.To(() => alpha, delegate(float x)
			{
				alpha = x;
			}, 1f, 1f).SetEase(Ease.OutBack).OnUpdate(delegate
			{
				gachaEggList[tempIndex].transform.SetAlpha(alpha);
			}))
			.AppendCallback(delegate
			{
				if (tempIndex == 0 || tempIndex == 10)
				{
					if (!isOpen)
					{
						open_btn.SetActive(value: true);
						ShowTapAnimation();
						skip_btn.SetActive(value: false);
					}
				}
			});
	}

	/// <summary>
	/// Jumps to the final layout. One egg goes through ShowOneGachaAnimation; nine or more are
	/// placed in their eggPosList slots at full scale, and counts from two to eight are not moved
	/// here.
	/// </summary>
	public void skipEggAnimation()
	{
		if (gachaEggList.Count == 1)
		{
			ShowOneGachaAnimation(0);
		}
		else if (gachaEggList.Count >= 9)
		{
			for (int i = 0; i < gachaEggList.Count; i++)
			{
				gachaEggList[i].transform.localPosition = eggPosList[i];
				gachaEggList[i].transform.localScale = new Vector3(1f, 1f, 1f);
				gachaEggList[i].SetActive(value: true);
			}
		}
		if (!isOpen)
		{
			ShowTapAnimation();
			skip_btn.SetActive(value: false);
			open_btn.SetActive(value: true);
		}
	}

	/// <summary>
	/// Hides the lights, returns any earlier eggs to the pool, spawns one egg per reward and starts
	/// the shine that matches the best reward. For example, a unit with talent 11 and an item with
	/// talent 3 give 11 and 13, so the best is 13 and ssrShine plays.
	/// </summary>
	private void ShowGachaEggAnimaiton()
	{
		light1_rawImage.gameObject.SetActive(value: false);
		light2_rawImage.gameObject.SetActive(value: false);
		PoolManager.Instance.DespawnList(GACHAEGG_ITEM_TAG, gachaEggList);
		for (int i = 0; i < rewardList.Length; i++)
		{
			GameObject gameObject = PoolManager.Instance.SpawnInList(GACHAEGG_ITEM_TAG, gachaEgg_obj, gachaEggList);
			gameObject.GetComponent<Egg_Slot>().SetInfo(rewardList[i]);
		}
		inShow = true;
		if (CheckRewardTalent() >= 12 && CheckRewardTalent() < 13)
		{
			srShine_Particle.Play();
		}
		else if (CheckRewardTalent() >= 13)
		{
			ssrShine_Particle.Play();
		}
		else
		{
			rShine_Particle.Play();
		}
		// Launches the first egg now and each later one 0.25 s after the one before.
		StartCoroutine(ShowEgg(1f, 0.25f));
	}

	/// <summary>
	/// Shows the finish UI and the retry buttons only when every egg's Egg_Slot reports open.
	/// </summary>
	public void checkEnd()
	{
		int num = 0;
		foreach (GameObject gachaEgg in gachaEggList)
		{
			if (gachaEgg.GetComponent<Egg_Slot>().isOpen)
			{
				num++;
			}
		}
		if (num == gachaEggList.Count)
		{
			CheckGachaButtonState(gachaListData);
			finishUI_obj.SetActive(value: true);
			skip_btn.SetActive(value: false);
			inShow = false;
		}
	}

	/// <summary>
	/// Splits 360° evenly and maps angles above 180 into the negative range. For 10 eggs the step
	/// is 36, giving 0, 36, 72, 108, 144, 180, -144, -108, -72, -36; a single egg gets 0.
	/// </summary>
	private float[] CheckAngle(int count)
	{
		float[] array = new float[count];
		float num = 360f / count;
		for (int i = 0; i < count; i++)
		{
			if (num * i > 180f)
			{
				array[i] = num * i - 360f;
			}
			else
			{
				array[i] = num * i;
			}
		}
		return array;
	}

	/// <summary>
	/// Re-starts itself until every egg is launched. For 10 eggs the launches come at 0, 0.25, …,
	/// 2.25 s, and each flight lasts one second. gachaEggList must not be empty.
	/// </summary>
	private IEnumerator ShowEgg(float time, float space)
	{
		float diameter = (gachaEggList.Count > 1) ? 390f : 0f;
		MainEggShow(gachaEggList[showCount], time, CheckAngle(gachaEggList.Count)[showCount], diameter);
		showCount++;
		yield return new WaitForSeconds(space);
		if (showCount < gachaEggList.Count)
		{
			StartCoroutine(ShowEgg(1f, 0.25f));
		}
	}

	/// <summary>
	/// tempangle runs from 0 to 100 over the flight, so the polar angle sweeps from angle-100 up to
	/// angle, giving a spiral. With more than one egg the radius grows from 0 to 390 (diameter/100
	/// × tempangle); a single egg's radius shrinks from 100 to 0, ending at the centre. The
	/// position is (r·cos, r·sin), so angle 36 ends near (315.5, 229.2).
	/// </summary>
	private void MainEggShow(GameObject obj, float time, float angle, float diameter)
	{
		float tempangle = 0f;
		float diff = 100f;
		float sincri = diameter / diff;
		obj.SetActive(value: true);
		obj.GetComponent<Egg_Slot>().PlayBgParticle();
		Sequence sequence = DOTween.Sequence();
		sequence.Append(DOTween.To(() => tempangle, delegate(float x)
		{
			tempangle = x;
		}, diff, time).OnUpdate(delegate
		{
			float num2 = angle - diff + tempangle;
			float x2 = ((!(sincri != 0f)) ? (diff - tempangle) : (sincri * tempangle)) * Mathf.Sin(num2 * ((float)Math.PI / 180f));
			float y = ((!(sincri != 0f)) ? (diff - tempangle) : (sincri * tempangle)) * Mathf.Cos(num2 * ((float)Math.PI / 180f));
			obj.transform.localPosition = new Vector2(y, x2);
		}).SetEase(Ease.InOutExpo))
			.Join(obj.transform.DOScale(new Vector3(1f, 1f, 1f), time).SetEase(Ease.InOutExpo))
			.InsertCallback(0.4f, delegate
			{
				AudioManager.Instance.PlayEffect("gacha_fly_sound");
			})
			.AppendCallback(delegate
			{
				obj.GetComponent<Egg_Slot>().PlayAnima();
				obj.GetComponent<Egg_Slot>().Egg_image.raycastTarget = true;
				// showCount can reach the total before later eggs land, so the first egg to land
				// after the last launch shows the skip button. With 10 eggs, egg 9 lands at 3.0 s,
				// after the tenth launch at 2.25 s.
				if (showCount == rewardList.Length)
				{
					if (EventManager.Instance.IsPlaying)
					{
						tap_obj.SetActive(value: true);
					}
					skip_btn.SetActive(value: true);
				}
			});
	}

	/// <summary>
	/// Sets the same local scale on every unit; (-1, 1, 1) mirrors them horizontally and
	/// Vector3.one undoes it.
	/// </summary>
	private void ChangeUnitsDir(RectTransform[] units, Vector3 vec)
	{
		for (int i = 0; i < units.Length; i++)
		{
			units[i].localScale = vec;
		}
	}

	/// <summary>
	/// A draw flagged is_wards always shows it. Otherwise Next(0, 100) returns 0–99, and the &lt;=
	/// test passes for 36 of those 100 values.
	/// </summary>
	private bool CheckShowOnePortent()
	{
		System.Random random = new System.Random();
		if (GameAPI.Instance.GetGacha_Draw().is_wards)
		{
			return true;
		}
		if (random.Next(0, 100) <= onePortentPercent)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// True if any reward is a Unit whose character talent is at least the threshold, or if
	/// CheckRePlaceFrag holds for a reward and the character named by its id without "frag_"
	/// reaches the threshold.
	/// </summary>
	private bool CheckShowPortent(int talent)
	{
		APIClass.Gacha_Draw.Draw_List[] array = rewardList;
		for (int i = 0; i < array.Length; i++)
		{
			APIClass.Gacha_Draw.Draw_List draw_List = array[i];
			string text = (string)draw_List.reward_id;
			if ((DataManager.Instance.GetRewardType(draw_List.reward_type) == ENUM.GACHA_REWARD_TYPE.Unit && DataManager.Instance.GetCharacterData(text).talent >= talent) || (DataManager.Instance.CheckRePlaceFrag(draw_List) && DataManager.Instance.GetCharacterData(text.Replace("frag_", string.Empty)).talent >= talent))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the highest score over all rewards: a unit counts its character talent, an item
	/// counts its item talent plus 10, and other reward types add nothing. An empty list gives 0.
	/// </summary>
	private int CheckRewardTalent()
	{
		int num = 0;
		APIClass.Gacha_Draw.Draw_List[] array = rewardList;
		for (int i = 0; i < array.Length; i++)
		{
			APIClass.Gacha_Draw.Draw_List draw_List = array[i];
			if (DataManager.Instance.GetRewardType(draw_List.reward_type) == ENUM.GACHA_REWARD_TYPE.Unit && DataManager.Instance.GetCharacterData((string)draw_List.reward_id).talent >= num)
			{
				num = DataManager.Instance.GetCharacterData((string)draw_List.reward_id).talent;
			}
			else if (DataManager.Instance.GetRewardType(draw_List.reward_type) == ENUM.GACHA_REWARD_TYPE.Item && DataManager.Instance.GetItemTalent((string)draw_List.reward_id) + 10 >= num)
			{
				num = DataManager.Instance.GetItemTalent((string)draw_List.reward_id) + 10;
			}
		}
		return num;
	}

	/// <summary>
	/// Completing with callbacks runs each step's remaining callbacks, which chain into the next
	/// steps. Because isSkip is already set, those new sequences are not added here, and
	/// CheckSkipSequence completes them instead.
	/// </summary>
	private void CompleteSequence()
	{
		foreach (Sequence value in animationList.Values)
		{
			if (value != null && value.IsPlaying())
			{
				value.Complete(withCallbacks: true);
			}
		}
		animationList.Clear();
	}

	/// <summary>
	/// Lets a step that starts after skip was pressed finish at once, so the chain runs straight
	/// through to the eggs.
	/// </summary>
	private void CheckSkipSequence(Sequence targetSequence)
	{
		if (isSkip && targetSequence.IsPlaying())
		{
			targetSequence.Complete(withCallbacks: true);
		}
	}

	/// <summary>
	/// Kills without completing, so the loop stops where it is; a missing key does nothing.
	/// </summary>
	private void RemoveSequence(string key)
	{
		if (loopAnimationList.ContainsKey(key))
		{
			loopAnimationList[key].Kill();
			loopAnimationList.Remove(key);
		}
	}

	public void OpenGacha(int index)
	{
	}

	/// <summary>
	/// With two or more gacha entries, one button maps to entry 0 and ten to entry 1; otherwise
	/// only the ten button is shown, mapped to entry 0. A button is shown when its state is not
	/// Stop and the daily limit count is not 0, so -1 still shows it.
	/// </summary>
	private void CheckGachaButtonState(APIClass.Gacha_List.Gacha_List_Data data)
	{
		if (data.gachas.Length >= 2)
		{
			oneGacha_btn.GetComponent<GachaButton_Slot>().SetInfo(data, 0, gachaIndex, reGacha: true);
			tenGacha_btn.GetComponent<GachaButton_Slot>().SetInfo(data, 1, gachaIndex, reGacha: true);
			oneGacha_btn.SetActive(DataManager.Instance.GetGahaState(data.gachas[0].state) != ENUM.GACHA_STATE.Stop && data.daily_limit_last_count != 0);
			tenGacha_btn.SetActive(DataManager.Instance.GetGahaState(data.gachas[1].state) != ENUM.GACHA_STATE.Stop && data.daily_limit_last_count != 0);
		}
		else
		{
			tenGacha_btn.GetComponent<GachaButton_Slot>().SetInfo(data, 0, gachaIndex, reGacha: true);
			oneGacha_btn.SetActive(value: false);
			tenGacha_btn.SetActive(DataManager.Instance.GetGahaState(data.gachas[0].state) != ENUM.GACHA_STATE.Stop && data.daily_limit_last_count != 0);
		}
	}

	/// <summary>
	/// Puts every animated object back at its start value and kills all loops, because the panel
	/// and its tweened objects are reused between draws. Each step reads the positions, scales and
	/// alphas set here as its start point.
	/// </summary>
	private void AnimationInit()
	{
		showCount = 0;
		foreach (string key in loopAnimationList.Keys)
		{
			loopAnimationList[key].Kill();
		}
		loopAnimationList.Clear();
		templeWave_obj.SetActive(value: false);
		templeNormal_obj.SetActive(value: true);
		toriiWave_obj.SetActive(value: false);
		toriiNormal_obj.SetActive(value: true);
		skip_btn.SetActive(value: false);
		finishUI_obj.SetActive(value: false);
		shakeTip_obj.SetActive(value: false);
		arrowLeft_image.gameObject.SetActive(value: false);
		arrowRight_image.gameObject.SetActive(value: false);
		open_btn.SetActive(value: false);
		oneGacha_btn.SetActive(value: false);
		tenGacha_btn.SetActive(value: false);
		fog_image.transform.SetAlpha(0f);
		// SetRope parents the bells to a rope segment, so they are moved back under ropeRoot
		// before _rope.Reset.
		bells_obj[0].transform.SetParent(ropeRoot_obj.transform);
		bells_obj[0].transform.localPosition = new Vector3(21.5f, 474f);
		bells_obj[1].transform.SetParent(ropeRoot_obj.transform);
		bells_obj[1].transform.localPosition = new Vector3(-13.5f, 506f);
		bells_obj[2].transform.SetParent(ropeRoot_obj.transform);
		bells_obj[2].transform.localPosition = new Vector3(18.5f, 498f);
		_rope.Reset();
		_rope.transform.localPosition = new Vector3(0f, 300f, 0f);
		// Clears leftover velocity and puts the rope body to sleep so it starts still at y 300.
		_rope.GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
		_rope.GetComponent<Rigidbody2D>().Sleep();
		cloudRoot_obj.transform.localPosition = new Vector3(0f, 131f, 0f);
		temple_obj.transform.localPosition = new Vector3(0f, 375f, 0f);
		temple_obj.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
		torii_obj.transform.localPosition = new Vector3(0f, 607f, 0f);
		torii_obj.transform.localScale = Vector3.one;
		tipBg_image.GetComponent<RectTransform>().sizeDelta = new Vector2(78f, 129f);
		arrowLeft_image.color = Color.white;
		arrowRight_image.color = Color.white;
		finger_root.transform.localRotation = new Quaternion(0f, 0f, -0.4f, 0.9f);
		light1_rawImage.color = new Color(1f, 1f, 1f, 1f);
		light2_rawImage.color = new Color(1f, 1f, 1f, 0f);
		light1_rawImage.gameObject.SetActive(value: false);
		light2_rawImage.gameObject.SetActive(value: false);
		Portent1_obj.SetAlpha(0f);
		Portent1_obj.transform.localPosition = new Vector3(-2500f, 0f, 0f);
		portentFlowers_obj[0].transform.localPosition = new Vector3(1200f, 172f, 0f);
		portentFlowers_obj[1].transform.localPosition = new Vector3(1370f, -73f, 0f);
		portentFlowers_obj[2].transform.localPosition = new Vector3(1354f, 109f, 0f);
		portentFlowers_obj[3].transform.localPosition = new Vector3(1200f, 48.5f, 0f);
		portentFlowers_obj[4].transform.localPosition = new Vector3(1152f, -109f, 0f);
		ChangeUnitsDir(Units1_obj, Vector3.one);
		Unit1_root.transform.localScale = Vector3.one;
		Unit1_root.transform.localPosition = new Vector3(0f, 200f, 0f);
		portentText1_image.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
		mark_obj.transform.SetAlpha(0f);
		mark_obj.transform.localScale = new Vector3(1f, 0.8f, 1f);
		mark_obj.gameObject.SetActive(value: false);
		ChangeUnitsDir(Units2_obj, Vector3.one);
		Unit2_root.transform.localScale = Vector3.one;
		Unit2_root.transform.localPosition = new Vector3(-1385f, 0f, 0f);
		portentText2_image.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
		// Earlier eggs go back to the pool and the list is emptied before the next egg spawn.
		PoolManager.Instance.DespawnList(GACHAEGG_ITEM_TAG, gachaEggList);
		gachaEggList.Clear();
		openIndex = 0;
		isNewUnitShowEnd = true;
		_drag.startRecover = false;
		_drag.dragging = false;
		_drag.Init();
		// Skip and open state are cleared so a new draw does not inherit the previous one's skip.
		isSkip = false;
		isOpen = false;
	}

	private void OnClickFunction(GameObject btn)
	{
		if (btn == skip_btn && !inSingleOpen)
		{
			// After all eggs are launched, skip opens every egg still closed. Before that, it sets
			// isSkip, hides itself and completes the running steps, which jumps the show ahead.
			if (showCount == rewardList.Length)
			{
				foreach (GameObject gachaEgg in gachaEggList)
				{
					if (!gachaEgg.GetComponent<Egg_Slot>().isOpen)
					{
						gachaEgg.GetComponent<Egg_Slot>().OpenEgg(true);
					}
				}
				skip_btn.SetActive(value: false);
			}
			else
			{
				isSkip = true;
				skip_btn.SetActive(!isSkip);
				CompleteSequence();
			}
		}
		else if (btn == close_btn)
		{
			AudioManager.Instance.PlayEffect("sys_ui_clo");
			// Returns to the info panel for the series of the gacha at gachaIndex.
			PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.GachaInfo, ENUM.PanelType.Main, GameAPI.Instance.GetGacha_List().gacha_list[gachaIndex].gacha_series_id);
			PanelManager.Instance.ShowPanel(ENUM.GamePanelType.GachaInfo);
		}
		else if (btn == open_btn || btn == tap_obj)
		{
			// The open button and the tap area open the eggs only while EventManager reports
			// IsPlaying.
			if (EventManager.Instance.IsPlaying)
			{
				foreach (GameObject gachaEgg2 in gachaEggList)
				{
					if (!gachaEgg2.GetComponent<Egg_Slot>().isOpen)
					{
						gachaEgg2.GetComponent<Egg_Slot>().OpenEgg(true);
					}
				}
				tap_obj.SetActive(value: false);
			}
		}
	}
}
