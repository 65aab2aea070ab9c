/*
 * Runs a popup where the player raises one unit's intimacy level by spending gift items, hears its
 * voice lines and browses a list of voice slots. SetInfo stores the unit id, and In() loads level,
 * experience, grade and bonus data, then reveals the panel once character assets preload. A short
 * tap on a gift applies one item locally and sends a single request, while holding it starts
 * GiveGifts, which spends items every tenth of a second and then sends one batch request. Server
 * replies overwrite the shared favorite_* fields, and CheckLevel and CheckState turn level and
 * grade changes into effects and popups.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

using ENUM;
using ElneRo;
using APIClass;

public class Popup_Relationship2 : GamePanel {
	public RawImage character_image;
	public GameObject character;
	public GameObject relation_tab;
	public GameObject sound_tab;
	public GameObject relationship_panel;
	public GameObject sound_panel;
	public GameObject relationship;
	public GameObject[] relationship_obj;
	public Text[] gift_exp_text;
	public Image bar_image;
	public GameObject sound_obj;
	public GameObject bar_obj;
	public GameObject talking_obj;
	public GameObject close_btn;
	public Text add_value_title;
	public Text add_value_text;
	public Text level_text;
	public Text title_text;
	public Text bar_now_exp_text;
	public Text bar_max_exp_text;
	public ParticleSystem feed_particle;
	public GameObject feed_effect;
	public ParticleSystem level_up_particle;

	/// <summary>
	/// Hold the latest sequence built by CheckLevel, Show_Message and GiftsDotween respectively.
	/// </summary>
	private Sequence level_up_sequence;
	private Sequence talk_sequence;
	private Sequence gift_sequence;
	/// <summary>
	/// Local position applied to character on each In(); SetCharacterPositionAndScale can overwrite
	/// it with the image's anchored position.
	/// </summary>
	private Vector2 character_position = new Vector2(-620, -150);
	/// <summary>
	/// Intimacy row for the unit; material_list[i] names the item behind gift button i, so it needs
	/// at least as many entries as relationship_obj.
	/// </summary>
	private Master_Data_Char.Char_Intimacy_Data materialList;
	private Master_Data_Seldom.Intimacy_Lv_Data intimacyLvData;
	private Master_Data_Char.Character_Data characterData;
	private Master_Data_Char.Role_Ambiguous_Value_Data roleAmbiguousValueData;
	
	/// <summary>
	/// Pooled instances spawned under the FEED_PARTICLE and SOUND_OBJ keys; they go back to the
	/// pool on tab switches, grade changes, close and OnOut.
	/// </summary>
	private List<GameObject> m_Feed_Particle_List = new List<GameObject>();
	private List<GameObject> m_Sound_Obj_List = new List<GameObject>();
	private readonly string FEED_PARTICLE = "Feed_Effect";
	private readonly string SOUND_OBJ = "Sound_Obj";

	private string unit_id;
	private string gift_name;
	/// <summary>
	/// Experience per item for each gift button, filled in In() in relationship_obj order.
	/// </summary>
	public int[] gift_exp;
	/// <summary>
	/// Built by CountMaxLevel: grade_max_lv holds the last level of each grade below the top one,
	/// and grade_name holds one name per grade, so grade_name is one entry longer.
	/// </summary>
	private int[] grade_max_lv;
	private string[] grade_name;
	/// <summary>
	/// Stat names and formatted bonus values from ShowAddValueText, passed on to the grade-up
	/// popups.
	/// </summary>
	private string[] type_name;
	private string[] type_name_value;

	private int favorite_Lv;
	private int favorite_maxLv;
	/// <summary>
	/// Level last seen by CheckLevel; a mismatch with favorite_Lv triggers the level-up effect
	/// there.
	/// </summary>
	private int favorite_tmpLv;
	private float favorite_Exp;
	private float favorite_nextExp;
	private int favorite_grade;
	/// <summary>
	/// Multiplier on the table's experience per level, taken from TALENTOFMAGNIFICATION for the
	/// character's talent.
	/// </summary>
	private float talent_magnification;
	private float add_value_type;
	/// <summary>
	/// is_state_up is set by CheckState on a grade change and stops a held feed in GiveGifts;
	/// is_level_up makes the close handler recompute the unit's power.
	/// </summary>
	private bool is_state_up = false;
	private bool is_level_up = false;

	/// <summary>
	/// Update advances press_time only while isPressed is true; OnPressFunction uses both to tell a
	/// tap from a hold.
	/// </summary>
	private bool isPressed = false;
	private float press_time = 0f;

	public int tab_type = (int)ENUM.IntimacyTabs.Relationship;

	/// <summary>
	/// Stat types unlocked so far, in grade order; entry i pairs with slot i of the totals from
	/// SetAddValueText. It grows without duplicates and is emptied only on close.
	/// </summary>
	private List<float> AddValueType_List = new List<float>();
	/// <summary>
	/// Sprite names indexed by grade minus one, so grades must lie in 1 to 5.
	/// </summary>
	private readonly List<string> RELATIONSHIP_BG 
		= new List<String> {
			"member_button_feeling1",
			"member_button_feeling2",
			"member_button_feeling3",
			"member_button_feeling4",
			"member_button_feeling5"
		};
	/// <summary>
	/// Maps the character's talent value to the experience multiplier; a talent outside these keys
	/// makes SetCharInfo throw KeyNotFoundException.
	/// </summary>
	private readonly Dictionary<int, float> TALENTOFMAGNIFICATION
		= new Dictionary<int, float> {
			{ 11, 1 },
			{ 12, 2 },
			{ 13, 3 },
			{ 14, 4 }
		};

	/// <summary>
	/// Handlers and static labels are set once per instance, not on each In().
	/// </summary>
	void Awake() {
		RegisterBtnEvent();
		SetUILocalizationLabel();
	}

	/// <summary>
	/// _data[0] is the unit id; it must be set before In(), since every lookup there is keyed by
	/// it.
	/// </summary>
	public override void SetInfo(params object[] _data) {
		unit_id = Utility.LoadString( _data[0] );
	}

	/// <summary>
	/// Order matters: SetCharInfo fills the favorite_* fields the later calls read, and
	/// CountMaxLevel must run before CreatSoundObjButtonAndSetInfo and SetAddValueText, which index
	/// grade_name and grade_max_lv.
	/// </summary>
	public override void In() {
		sound_panel.SetActive(false);
		talking_obj.SetActive(false);
		is_level_up = false;

		SetCharInfo();
		Set_ExpBar(favorite_Exp, favorite_nextExp);
		SetGiftBtnInfo();
		SetRelationshipPanel();
		CountMaxLevel();
		CreatSoundObjButtonAndSetInfo();
		SetAddValueText();
		character.transform.localPosition = character_position;
		character_image.transform.localPosition = new Vector2(0, 0);
		materialList = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(unit_id);

		// Reads each gift's experience into gift_exp and labels it, e.g. an item worth 50 shows "+
		// 50"; material_list and gift_exp_text need at least relationship_obj.Length entries.
		List<int> gift_exp_List = new List<int>();
		for (int t_material_index = 0; t_material_index < relationship_obj.Length;t_material_index++) {
			gift_name = materialList.material_list[t_material_index];
			gift_exp_List.Add(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().item_data.GetData(gift_name).exp);
			gift_exp_text[t_material_index].text = "+ " + MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().item_data.GetData(gift_name).exp.ToString();
		}
		gift_exp = gift_exp_List.ToArray();

		// base.In() runs only inside the preload callback, so the panel is revealed after the
		// character texture is assigned.
		MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(unit_id, character_image);
		MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(delegate() {
			MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(CharDisplayType.narrow, unit_id, character_image);
			base.In();
		});
	}

	/// <summary>
	/// Drops the texture reference and returns every pooled feed particle and sound slot.
	/// </summary>
	protected override void OnOut()
	{
		character_image.texture = null;
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(FEED_PARTICLE, m_Feed_Particle_List);
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SOUND_OBJ, m_Sound_Obj_List);
	}

	void SetUILocalizationLabel() {
		Utility.GetComponent<Text>(relation_tab, "Relationship_Tab_Text").text = Localization.GetString("035000010");
		Utility.GetComponent<Text>(sound_tab, "Sound_Tab_Text").text = Localization.GetString("035000011");
		Utility.GetComponent<Text>(bar_obj, "Text").text = Localization.GetString("035000008");
		Utility.GetComponent<Text>(bar_obj, "Tips_Text").text = Localization.GetString("035000009");
		add_value_title.text = Localization.GetString("035000007");
	}

	/// <summary>
	/// Gift buttons get press events rather than clicks, so OnPressFunction sees both press-down
	/// and release.
	/// </summary>
	void RegisterBtnEvent() {
		EventListener.Get(close_btn).onClick = OnClickFunction;
		EventListener.Get(relation_tab).onClick = OnClickFunction;
		EventListener.Get(sound_tab).onClick = OnClickFunction;
		EventListener.Get(character).onClick = OnClickFunction;
		for (int i = 0; i < relationship_obj.Length; i++) {
			EventListener.Get(relationship_obj[i]).onPress = OnPressFunction;
		}
	}

	/// <summary>
	/// The target is the next level's table exp times the talent multiplier, rounded up, e.g. 120
	/// with a multiplier of 2 gives 240; the grade comes from the current level's row.
	/// </summary>
	void SetCharInfo() {
		favorite_Lv = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(unit_id).favorite_lv;
		favorite_tmpLv = favorite_Lv;
		talent_magnification = TALENTOFMAGNIFICATION[ (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(unit_id).talent ];
		favorite_Exp = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(unit_id).favorite_exp;
		favorite_nextExp = Mathf.Ceil(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData((favorite_Lv + 1).ToString()).exp * talent_magnification);
		favorite_grade = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(favorite_Lv.ToString()).grade;
		favorite_maxLv = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.role_level_max;
	}

	/// <summary>
	/// Binds each gift slot to its item name and the player's current count.
	/// </summary>
	void SetGiftBtnInfo() {
		materialList = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(unit_id);
		for (int t_Feel_index = 0; t_Feel_index < relationship_obj.Length; t_Feel_index++) {
			gift_name = materialList.material_list[t_Feel_index];
			relationship_obj[t_Feel_index].GetComponent<Item_OneSlot2>().SetInfo(gift_name, MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(gift_name), ItemOneSlotType.Item);
		}
	}

	void Update() {
		if (isPressed) {
			press_time += Time.deltaTime;
		}
	}

	void OnClickFunction(GameObject clickedObj) {
		if (clickedObj == close_btn) {
            tab_type = (int)ENUM.IntimacyTabs.Relationship;

            MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SOUND_OBJ, m_Sound_Obj_List);
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            
			// Only when a level was gained here: flags the unit info panel to refresh stats and
			// stores the recomputed power on the unit.
			if (is_level_up) {
                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<PartyUnitInfo_Main>(GamePanelType.PartyUnitInfo).isChangeStat = true;
                MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(unit_id);
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(unit_id).power = 
                    MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(unit_id);
            }

			MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.RelationshipTest);
			talking_obj.SetActive(false);
			// Returning to the Relationship tab leaves the panel in its default state for the next
			// open, and clearing AddValueType_List lets SetAddValueText rebuild it from grade one.
			SwitchTab(tab_type);
			AddValueType_List.Clear();
		}
		else if (clickedObj == relation_tab) {
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
			tab_type = (int)ENUM.IntimacyTabs.Relationship;
			SwitchTab(tab_type);
		}
		else if (clickedObj == sound_tab) {
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
			tab_type = (int)ENUM.IntimacyTabs.Sound;
			SwitchTab(tab_type);
		}
		else if (clickedObj == character) {
			// Builds field names from the grade, e.g. grade 3 turns quality_voice_0 into
			// quality_voice_3, then reads those string arrays from the intimacy row by name.
			var t_intimacy_grade_key = "quality_voice_0";
			var t_intimacy_word_grade_key = "quality_0";
			t_intimacy_grade_key = t_intimacy_grade_key.Replace("0", favorite_grade.ToString());
			t_intimacy_word_grade_key = t_intimacy_word_grade_key.Replace("0", favorite_grade.ToString());
			string[] t_quality_voice_fields = Utility.GetValue<string[]>(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(unit_id), t_intimacy_grade_key);
			string[] t_quality_word_fields = Utility.GetValue<string[]>(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(unit_id), t_intimacy_word_grade_key);

			// Random.Range with ints excludes the upper bound, so t_index is a valid voice index;
			// the word array is read at the same index and must be at least as long, and an empty
			// array throws.
			int t_index = UnityEngine.Random.Range(0, t_quality_voice_fields.Length);
			string t_voice_filed_name = t_quality_voice_fields[t_index];
			string t_word_filed_name = t_quality_word_fields[t_index];

			// Stops the running Show_Message so its delayed hide can't close the new message;
			// StopAllCoroutines also ends any other coroutine on this panel.
			if (talking_obj.activeSelf == true) {
				talking_obj.SetActive(false);
				StopAllCoroutines();
			}
			StartCoroutine(Show_Message(t_voice_filed_name, t_word_filed_name));
		}
	}

	/// <summary>
	/// Handles the single-gift reply; mObj carries the button index sent as userData. On failure
	/// nothing here runs.
	/// </summary>
	void OnUnitIntimacyUp(bool isSuccess, int errorCode, object mObj) {
		int t_gift_index = Utility.LoadInt(mObj);
		if (isSuccess) {
			// 取得最新資料
			favorite_Lv = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Intimacy_Up().favorite_lv;
			favorite_Exp = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Intimacy_Up().favorite_exp;
			// Mirrors the server values into the cached unit data.
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(unit_id).favorite_exp = (int)favorite_Exp;
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(unit_id).favorite_lv = (int)favorite_Lv;
			// 判斷是否升階
			CheckLevel();
			// DataManager 紀錄該種材料數量 -1
			MonoBehaviourSingleton<DataManager>.Instance.DeductPlayerItem(materialList.material_list[t_gift_index], 1);
			// 更新該種贈禮UI數量
			relationship_obj[t_gift_index].GetComponent<Item_OneSlot2>().SetInfo(materialList.material_list[t_gift_index], MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(materialList.material_list[t_gift_index]), ItemOneSlotType.Item);
			// 更新顯示該角色資訊(等級、階級、經驗值).等等按照角色資料更新
			SetRelationshipPanel();
			// 更新挑戰者親密度EXPBar
			Set_ExpBar(favorite_Exp, favorite_nextExp);
		}
	}

	/// <summary>
	/// Called on both press-down and release. Press-down always takes the hold branch because
	/// isPressed is true, starting GiveGifts; a release under one second takes the tap branch, and
	/// that GiveGifts then finds press_time below 1 and does nothing.
	/// </summary>
	void OnPressFunction(GameObject giftObj, bool is_Pressed) {
		if (is_Pressed) {
			press_time = 0f;
		}
		isPressed = is_Pressed;

		for (int t_feel_index = 0; t_feel_index < relationship_obj.Length; t_feel_index++) {
			if (giftObj == relationship_obj[t_feel_index]) {
				int t_material_index = t_feel_index;
				gift_name = materialList.material_list[t_material_index];
				// Field names come from the 1-based button position, e.g. button 0 uses
				// gift_voice_1 and gift_word_1.
				string t_gift_voice_key = "gift_voice_0";
				string t_gift_word_key = "gift_word_0";
				t_gift_voice_key = t_gift_voice_key.Replace("0", (t_feel_index + 1).ToString());
				t_gift_word_key = t_gift_word_key.Replace("0", (t_feel_index + 1).ToString());
				string t_gift_voice_fields = Utility.GetValue<string>(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(unit_id), t_gift_voice_key);
				string t_gift_word_fields = Utility.GetValue<string>(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(unit_id), t_gift_word_key);

				// At max level with items left, neither branch runs and the press is ignored; with
				// no items a toast is shown.
				if (favorite_Lv < favorite_maxLv && MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(gift_name) > 0) {
					if (isPressed == false && press_time < 1) {
						// The bar moves at once from this local add, but the item count is
						// deducted only in OnUnitIntimacyUp, so the slot refresh below still shows
						// the old count.
						favorite_Exp += gift_exp[t_material_index];

						Set_ExpBar(favorite_Exp, favorite_nextExp);
						feed_particle.Play();
						relationship_obj[t_material_index].GetComponent<Item_OneSlot2>().SetInfo(gift_name, MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(gift_name), ItemOneSlotType.Item);

						GiftsDotween(isPressed, t_material_index);
						if (talking_obj.activeSelf == true) {
							StopAllCoroutines();
							talking_obj.SetActive(false);
						}
						StartCoroutine(Show_Message(t_gift_voice_fields, t_gift_word_fields));
						// userData carries the button index back to OnUnitIntimacyUp.
						MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit_Intimacy_Up(
							Utility.LoadInt(unit_id), 
							t_material_index, 
							OnUnitIntimacyUp, 
							lockButton :true, 
							userData :t_feel_index
						);
					}
					else {
						// On a long release this branch also runs with isPressed false: it scales
						// the slot back and starts GiveGifts again.
						GiftsDotween(isPressed, t_material_index);
						StartCoroutine(GiveGifts(MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(gift_name), 
														t_material_index, 
														gift_name, 
														t_gift_voice_fields, 
														t_gift_word_fields));
					}
				}
				else if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(gift_name) <= 0) {
					MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("016000048"), 1);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Repeated feed for a held gift button; giftNum is the item count at the start and caps the
	/// loop.
	/// </summary>
	IEnumerator GiveGifts(int giftNum, int material_Index, string _gift_name, string _gift_voice, string _gift_word) {
		// Counts per gift button for the batch request; only material_Index's slot is filled, and
		// it must be below 3.
		int[] gift_Nums = new int[3];
		yield return new WaitForSeconds(1);
		// Goes on only if the button was held for the whole first second. press_time is reset to 0
		// on each press-down and in the batch callback below.
		if (press_time >= 1) {
			for (int t_gift_Index = 1; t_gift_Index <= giftNum; t_gift_Index++) {
				// Stop checks come before the 0.1 s wait, so a release during the wait still
				// spends one more item. Example: with three items and the button held, items go at
				// about 1.1, 1.2 and 1.3 s, then the loop ends by count.
				if (isPressed == false || favorite_Lv == favorite_maxLv || is_state_up == true) {
					// Applies any pending level change before leaving; is_state_up is cleared so
					// the next hold can run.
					CheckLevel();
					level_up_particle.Stop();
					is_state_up = false;
					break;
				}
				yield return new WaitForSeconds(0.1f);
				favorite_Exp += gift_exp[material_Index];
				Set_ExpBar(favorite_Exp, favorite_nextExp);

				// Each item spawns its own pooled particle, collected in m_Feed_Particle_List for
				// later despawn.
				GameObject feed_particle = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(FEED_PARTICLE, feed_effect, m_Feed_Particle_List);
				feed_particle.SetActive(true);
				feed_particle.GetComponent<ParticleSystem>().Play();

				gift_Nums[material_Index]++;
				// Items are deducted locally per step, unlike the tap path, which waits for the
				// server reply.
				MonoBehaviourSingleton<DataManager>.Instance.DeductPlayerItem(_gift_name, 1);
				relationship_obj[material_Index].GetComponent<Item_OneSlot2>().SetInfo(_gift_name, MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(_gift_name), ItemOneSlotType.Item);
				// Starts a message only when none is showing; stopping coroutines here would also
				// end this loop.
				if (talking_obj.activeSelf == false) {
					StartCoroutine(Show_Message(_gift_voice, _gift_word));
				}
				// Raises the local level when the running exp reaches favorite_nextExp, and may
				// set is_state_up through CheckState, which the next check reads.
				CheckLevel();
			}
			// One request reports the totals spent; the reply replaces the locally computed level
			// and exp and recomputes the next target.
			MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit_Intimacy_Batch_Up(
				Utility.LoadInt(unit_id), 
				gift_Nums, 
				delegate (bool isSuccess, int errorCode, object userData) {
					if (isSuccess) {
						favorite_Lv = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Intimacy_Batch_Up().favorite_lv;
						favorite_Exp = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Intimacy_Batch_Up().favorite_exp;
						MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(unit_id).favorite_exp = (int)favorite_Exp;
						MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(unit_id).favorite_lv = (int)favorite_Lv;
						press_time = 0;
						favorite_nextExp = Mathf.Ceil(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData((favorite_Lv + 1).ToString()).exp * talent_magnification);
						SetRelationshipPanel();
						Set_ExpBar(favorite_Exp, favorite_nextExp);
						// Ends the current message and any other coroutine, then replays the gift
						// line for the final state.
						if (talking_obj.activeSelf == true) {
							talking_obj.transform.localScale = new Vector3(0, 0, 1);
							talking_obj.SetActive(false);
							StopAllCoroutines();
						}
						StartCoroutine(Show_Message(_gift_voice, _gift_word));
					}
				},
				lockButton :true
			);
		}
	}

	/// <summary>
	/// Fill is current over target exp, e.g. 60 / 240 = 0.25; Unity's Image clamps fillAmount to
	/// 0..1, so exp at or over the target shows a full bar.
	/// </summary>
	void Set_ExpBar(float Intimacy_now_Exp, float Intimacy_max_Exp) {
		bar_image.fillAmount = Intimacy_now_Exp / Intimacy_max_Exp;
	}

	/// <summary>
	/// Two independent checks. The first fires when favorite_Lv differs from favorite_tmpLv, e.g.
	/// after a server reply raised the level. The second raises the level locally when exp reaches
	/// the target and carries the rest over: exp 280 with target 240 gives level +1 and exp 40. At
	/// most one level is added per call.
	/// </summary>
	void CheckLevel() {
		if (favorite_tmpLv != favorite_Lv) {
			is_level_up = true;
			favorite_tmpLv = favorite_Lv;
			favorite_nextExp = Mathf.Ceil(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData((favorite_Lv + 1).ToString()).exp * talent_magnification);
			level_up_particle.Play();
			// Tints the bonus text and enlarges it and the level number over 0.5 s, refreshes the
			// bonus text, waits 0.5 s, then tints it back and eases both to normal size; Join runs
			// each scale alongside the preceding callback.
			level_up_sequence = DOTween.Sequence();
			level_up_sequence.AppendCallback(delegate { 
					add_value_text.color = new Color32(148, 242, 66, 255); 
				})
				.Join(add_value_text.transform.DOScale( new Vector3(1.2f, 1.2f, 1.2f), 0.5f).SetEase(Ease.Linear))
				.Join(level_text.transform.DOScale(new Vector3(1.3f, 1.3f, 1.3f), 0.5f).SetEase(Ease.InQuad))
				.AppendCallback(delegate {
					SetAddValueText();
				})
				.AppendInterval(0.5f)
				.AppendCallback(delegate { 
					add_value_text.color = new Color32(255, 248, 23, 255); 
				})
				.Join(add_value_text.transform.DOScale(new Vector3(1, 1, 1), 0.5f).SetEase(Ease.Linear))
				.Join(level_text.transform.DOScale(new Vector3(1, 1, 1), 1).SetEase(Ease.OutSine));
		}
		// This branch leaves favorite_tmpLv unchanged, so the next CheckLevel call sees the
		// mismatch and runs the first branch for the same level.
		if (favorite_Exp >= favorite_nextExp) {
			favorite_Lv += 1;
			favorite_Exp = favorite_Exp - favorite_nextExp;
			favorite_nextExp = Mathf.Ceil(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData((favorite_Lv + 1).ToString()).exp * talent_magnification);
			Set_ExpBar(favorite_Exp, favorite_nextExp);
			level_up_particle.Play();
			is_level_up = true;
			level_up_sequence = DOTween.Sequence();
			level_up_sequence.AppendCallback(delegate { 
					add_value_text.color = new Color32(148, 242, 66, 255); 
				})
				.Join(add_value_text.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.5f).SetEase(Ease.Linear))
				.Join(level_text.transform.DOScale(new Vector3(1.3f, 1.3f, 1.3f), 0.5f).SetEase(Ease.InQuad))
				.AppendCallback(delegate {
					SetAddValueText();
				})
				.AppendInterval(0.5f)
				.AppendCallback(delegate { 
					add_value_text.color = new Color32(255, 248, 23, 255); 
				})
				.Join(add_value_text.transform.DOScale(new Vector3(1, 1, 1), 0.5f).SetEase(Ease.Linear))
				.Join(level_text.transform.DOScale(new Vector3(1, 1, 1), 1).SetEase(Ease.OutSine));
		}
		// CheckState runs after the level update, so its grade lookup uses the new level.
		CheckState();
		SetRelationshipPanel();
	}

	/// <summary>
	/// Acts only when the current level's row has a different grade from favorite_grade. It stops
	/// feed effects, updates the grade and bonus text, and opens the higher-grade popup if the new
	/// grade equals the max level's grade, else the regular grade-up popup.
	/// </summary>
	void CheckState() {
		if (favorite_grade != MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(favorite_Lv.ToString()).grade) {
			is_state_up = true;
			level_up_particle.Stop();
			MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(FEED_PARTICLE, m_Feed_Particle_List);
			favorite_grade = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(favorite_Lv.ToString()).grade;
			SetAddValueText();
			// The stat arrays come from the SetAddValueText call just above, so they already
			// include the new grade.
			object[] t_data = new object[] {unit_id ,favorite_Lv, RELATIONSHIP_BG[favorite_grade - 1], type_name, type_name_value};
			if (favorite_grade == MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(favorite_maxLv.ToString()).grade) {
				MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.RelationshipHigherGradeUp, t_data);
				MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.RelationshipHigherGradeUp);
			}
			else {
				MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.RelationshipGradeUp_ByTest, t_data);
				MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.RelationshipGradeUp_ByTest);
			}
			Utility.GetComponent<Text>(relationship, "Relationship_Text").text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(favorite_Lv.ToString()).grade_name);
			Utility.GetComponent<Image>(relationship, "Relationship_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(RELATIONSHIP_BG[favorite_grade - 1]);
		}
	}

	/// <summary>
	/// Plays the voice and sets the localized line, pops the bubble in (hidden, scaled to 0 in 0.1
	/// s, shown, scaled to 1 over 0.3 s), holds 5 s, then shrinks and hides it. Callers stop
	/// coroutines first, so an older instance's hide step can't close a newer message.
	/// </summary>
	IEnumerator Show_Message(string voice_field, string word_field) {
		MonoBehaviourSingleton<AudioManager>.Instance.PlayVoice(voice_field);
		Utility.GetComponent<Text>(talking_obj, "Talking_Text").text = Localization.GetString(word_field);
		talk_sequence = DOTween.Sequence();
		talk_sequence.AppendCallback(delegate { 
				talking_obj.SetActive(false); 
		})
		.Append(talking_obj.transform.DOScale(new Vector3(0, 0, 0), 0.1f))
		.AppendCallback(delegate{ 
			talking_obj.SetActive(true);
		})
		.Append(talking_obj.transform.DOScale(new Vector3(1, 1, 1), 0.3f).SetEase(Ease.InOutQuart));
		yield return new WaitForSeconds(5);
		talk_sequence = DOTween.Sequence();
		talk_sequence.Append(talking_obj.transform.DOScale(new Vector3(0, 0, 0), 0.3f).SetEase(Ease.InOutQuart))
		.AppendCallback(delegate { 
				talking_obj.SetActive(false); 
		});
	}

	/// <summary>
	/// Any value other than Relationship selects the Sound tab. Both branches return pooled
	/// particles and sound slots; only the Sound branch rebuilds the slots, after the despawn, so
	/// they are not duplicated.
	/// </summary>
	void SwitchTab(int type) {
		if (type == (int)ENUM.IntimacyTabs.Relationship) {
			sound_panel.SetActive(false);
			relationship_panel.SetActive(true);
			title_text.text = Localization.GetString("035000006");
			Utility.GetComponent<Image>(relation_tab, "Relationshiop_Tab_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("common_tab_horizontal02");
			Utility.GetComponent<Image>(sound_tab, "Sound_Tab_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("common_tab_horizontal01");
			MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(FEED_PARTICLE, m_Feed_Particle_List);
			MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SOUND_OBJ, m_Sound_Obj_List);
		}
		else {
			relationship_panel.SetActive(false);
			sound_panel.SetActive(true);
			MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SOUND_OBJ, m_Sound_Obj_List);
			MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(FEED_PARTICLE, m_Feed_Particle_List);
			CreatSoundObjButtonAndSetInfo();
			title_text.text = Localization.GetString("035000031");
			Utility.GetComponent<Image>(relation_tab, "Relationshiop_Tab_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("common_tab_horizontal01");
			Utility.GetComponent<Image>(sound_tab, "Sound_Tab_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("common_tab_horizontal02");
		}
	}

	/// <summary>
	/// Refreshes level, exp figures and grade name and sprite from the fields; favorite_grade
	/// indexes RELATIONSHIP_BG.
	/// </summary>
	void SetRelationshipPanel() {
		level_text.text = favorite_Lv.ToString();
		bar_now_exp_text.text = favorite_Exp.ToString();
		bar_max_exp_text.text = favorite_nextExp.ToString();
		Utility.GetComponent<Text>(relationship, "Relationship_Text").text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(favorite_Lv.ToString()).grade_name);
		Utility.GetComponent<Image>(relationship, "Relationship_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(RELATIONSHIP_BG[favorite_grade - 1]);
	}

	/// <summary>
	/// Builds one sound slot per voice entry for every grade in char_voice_info_data, in dictionary
	/// key order. Grades at or below favorite_grade get playable field names and higher grades get
	/// nulls. Grade keys are parsed as ints and must lie in 1..grade_name.Length.
	/// </summary>
	void CreatSoundObjButtonAndSetInfo() {
		int t_quality_array_index = 0;
		foreach (string _intimacy_grade in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_voice_info_data.data_Dict.Keys) {
			foreach (string _key in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_voice_info_data.GetData(_intimacy_grade).voice_data.data_Dict.Keys) {
				string _voice_title = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_voice_info_data.GetData(_intimacy_grade).voice_data.GetData(_key).text_id;
				string _set_grade_name;
				string _target_voice_field =  MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_voice_info_data.GetData(_intimacy_grade).voice_data.GetData(_key).target_voice_field;
				string _target_word_field =  MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_voice_info_data.GetData(_intimacy_grade).voice_data.GetData(_key).target_word_field;

				if ( favorite_grade >= int.Parse( _intimacy_grade ) ) {
					_set_grade_name = grade_name[int.Parse(_intimacy_grade) - 1];

					string _voice_filed_name, _word_filed_name;
			
					// Plain targets name a single string field; targets containing "quality" name
					// arrays, whose entries are taken in turn by t_quality_array_index.
					if ( ! _target_voice_field.Contains("quality") ) {
						_voice_filed_name = Utility.GetValue<string>(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(unit_id), _target_voice_field);
						_word_filed_name = Utility.GetValue<string>(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(unit_id), _target_word_field);
					}
					else {
						string[] _quality_voice_arr = Utility.GetValue<string[]>(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(unit_id), _target_voice_field);
						string[] _quality_word_arr = Utility.GetValue<string[]>(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(unit_id), _target_word_field);
		
						_voice_filed_name = _quality_voice_arr[t_quality_array_index];
						_word_filed_name = _quality_word_arr[t_quality_array_index];

						// The rotating index is shared across all grades and entries and wraps
						// after the last element of the array just used, e.g. with three-element
						// arrays successive quality entries use 0, 1, 2, 0.
						if (t_quality_array_index == _quality_voice_arr.Length - 1) {
							t_quality_array_index = 0;
						}
						else {
							t_quality_array_index++;
						}
					}

					CreatSoundOneSlot(_key, _voice_title, _intimacy_grade, _set_grade_name, _voice_filed_name, _word_filed_name);
				}
				else {
					_set_grade_name = grade_name[int.Parse(_intimacy_grade) - 1];
					CreatSoundOneSlot(_key, _voice_title, _intimacy_grade, _set_grade_name, null, null);
				}
			}
		}
	}

	/// <summary>
	/// Spawns a pooled slot, fills it and routes its click to onSoundClick before activating it.
	/// </summary>
	void CreatSoundOneSlot(string _key, string _voice_title, string _grade, string _set_grade_name, string _voice_field_name, string _word_field_text) {
		GameObject new_sound_obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SOUND_OBJ, sound_obj, m_Sound_Obj_List);
		Sound_OneSlot2 new_sound_slot =  new_sound_obj.GetComponent<Sound_OneSlot2>();
		new_sound_slot.SetInfo(_key, _voice_title, _grade, _set_grade_name, _voice_field_name, _word_field_text);
		new_sound_slot.OnSoundClick = onSoundClick;
		new_sound_obj.SetActive(true);
	}

	/// <summary>
	/// Same restart pattern as the gift paths, with the bubble collapsed to zero scale before it is
	/// hidden.
	/// </summary>
	private void onSoundClick(string slot_voice_name, string slot_word_name)
    {
        if (talking_obj.activeSelf == true)
        {
            talking_obj.transform.localScale = new Vector3(0, 0, 1);
            talking_obj.SetActive(false);
            StopAllCoroutines();
        }
        StartCoroutine(Show_Message(slot_voice_name, slot_word_name));
    }

	/// <summary>
	/// When the flag is true, saves the image's anchored position into character_position, then
	/// places and scales the image from the character's big-picture values; false only refreshes
	/// characterData.
	/// </summary>
	void SetCharacterPositionAndScale(bool change_Char_PositionAndScale) {
		characterData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(unit_id);
		if (change_Char_PositionAndScale) {
			character_position = character_image.GetComponent<RectTransform>().anchoredPosition;
			character_image.gameObject.SetActive(true);
			character_image.GetComponent<RectTransform>().anchoredPosition = new Vector2(characterData.picture_big_x, characterData.picture_big_y);
			character_image.GetComponent<RectTransform>().localScale = new Vector3(characterData.picture_big_scale_xy, characterData.picture_big_scale_xy, 1);
		}
	}

	/// <summary>
	/// degree[grade] rows hold a stat type at [0] and a per-level amount at [1], and row k of grade
	/// g feeds type slot k. The first loop collects each grade's newly unlocked type,
	/// degree[g][g-1][0], into AddValueType_List.
	/// </summary>
	void SetAddValueText() {
		roleAmbiguousValueData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().role_ambiguous_value_data.GetData(unit_id);
		int t_index;
		float[] t_type_value = new float[4];

		for (int t_grade = 1; t_grade <= favorite_grade; t_grade++) {
			add_value_type = roleAmbiguousValueData.degree[t_grade.ToString()][t_grade-1][0];

			if (!AddValueType_List.Contains(add_value_type)) {
				AddValueType_List.Add(add_value_type);
			}
		}

		// Within grade 1 the whole level counts, e.g. level 7 at 2 per level gives 14 in slot 0.
		if (favorite_grade == 1) {
			t_index = favorite_Lv;
			t_type_value[favorite_grade-1] += t_index * roleAmbiguousValueData.degree[favorite_grade.ToString()][favorite_grade-1][1];
		}
		else {
			// Later grades sum, for each grade reached, the levels spent in it times each of its
			// rows. Example: grade_max_lv [10, 20], level 25, grade 3: grade 1 adds 10 levels to
			// slot 0, grade 2 adds 10 to slots 0 and 1, and grade 3 adds 5 to slots 0 to 2.
			// t_type_value has four slots, so at most four types fit.
			for (int _grade = 1; _grade <= favorite_grade; _grade++) { // 1 2 3
				for (int tempType = 0; tempType <= _grade - 1; tempType++) {
					if (_grade < favorite_grade) {
						if (_grade == 1 && tempType == 0) {
							t_index = grade_max_lv[tempType];
							t_type_value[tempType] += t_index * roleAmbiguousValueData.degree[_grade.ToString()][tempType][1];
						}
						else {
							t_index = grade_max_lv[_grade-1] - grade_max_lv[_grade-2];
							t_type_value[tempType] += t_index * roleAmbiguousValueData.degree[_grade.ToString()][tempType][1];
						}
					}
					else {
						t_index = favorite_Lv - grade_max_lv[_grade-2];
						t_type_value[tempType] += t_index * roleAmbiguousValueData.degree[_grade.ToString()][tempType][1];
					}
				}
			}
		}
		ShowAddValueText(t_type_value);
	}

	/// <summary>
	/// Writes "Type+Value " for each unlocked type, pairing AddValueType_List[i] with
	/// _type_value[i], and keeps the names and values for the grade-up popups.
	/// </summary>
	void ShowAddValueText(float[] _type_value) {
		add_value_text.text = null;
		var t_valueTypeString_list = new List<string>();
		var t_type_name_list = new List<string>();

		for (int i = 0; i < AddValueType_List.Count; i++) {
			add_value_text.text += MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString((int)AddValueType_List[i]) + "+" + MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)AddValueType_List[i], _type_value[i], false) + " ";
			t_valueTypeString_list.Add(MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)AddValueType_List[i], _type_value[i], false));
			t_type_name_list.Add(MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString((int)AddValueType_List[i]));
		}

        type_name_value = t_valueTypeString_list.ToArray();
        type_name = t_type_name_list.ToArray();
	}

	/// <summary>
	/// Compares each level from 1 to favorite_maxLv - 2 with the next one; a grade change records
	/// that level as its grade's last and stores the grade name, and the max level's grade name is
	/// appended last. Example: max 30 with changes after 10 and 20 gives grade_max_lv [10, 20] and
	/// three names.
	/// </summary>
	void CountMaxLevel() {
		var t_grade_name_list = new List<string>();
		var t_tmpLevel_list = new List<int>();

		for (int i = 1; i < favorite_maxLv-1; i++) {
			if ( MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(i.ToString()).grade != MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData((i+1).ToString()).grade ) {
				t_tmpLevel_list.Add(i);
				t_grade_name_list.Add( MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(i.ToString()).grade_name );
			}
		}
		t_grade_name_list.Add( MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(favorite_maxLv.ToString()).grade_name );
		grade_name = t_grade_name_list.ToArray();
		grade_max_lv = t_tmpLevel_list.ToArray();
	}

	/// <summary>
	/// Sets isPressed and scales the slot to 1.1 on press or back to 1 on release, each over 0.1 s;
	/// only one of the two callbacks acts.
	/// </summary>
	void GiftsDotween(bool _isPressed, int index) {
		isPressed = _isPressed;
		gift_sequence = DOTween.Sequence();
		gift_sequence.AppendCallback(delegate { 
				if (_isPressed == true) {
					relationship_obj[index].transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.1f).SetEase(Ease.InOutQuint);
				}
			}).AppendCallback(delegate { 
				if (_isPressed == false) {
					relationship_obj[index].transform.DOScale(new Vector3(1, 1, 1), 0.1f).SetEase(Ease.InOutQuint);
				}
			});
	}
}
