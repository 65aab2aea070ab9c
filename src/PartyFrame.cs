/*
 * Shows one character card in a party or collection list and handles its buttons. SetFromPanel and
 * SetUnitInfo store the card's context and ID and fill in its labels, choosing between collected
 * info and fragment progress. Character and name textures load on demand: OnBecameVisible calls
 * SetUnitTexture, and Update clears them with CleanUnitTexture once the card has been invisible
 * for 3 seconds. Clicks can open detail panels, write the character into the active party, or ask
 * the server to merge fragments and then play an unlock animation. m_ID, isAlreadySet and
 * isInCollectTab are shared across these paths.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using DG.Tweening;
using ElneRo;
using Gradient = UnityEngine.UI.Extensions.Gradient;

public class PartyFrame : MonoBehaviourExtend, IReset
{
#region public param.
public RawImage character_Texture;
public GameObject uncollected_Obj;

public GameObject character_Obj;
public GameObject noCharacter_Obj;
public GameObject use_Obj;
public GameObject unused_Obj;
public Image grade_Image;
public Image fragBar_Image;
public Image crewStamp_Image;
public Text name_Text;
#endregion public param.

#region private param.
/// <summary>
/// When this is Party, the unused marker is shown and clicking the detail button opens
/// PartyUnitInfo.
/// </summary>
private ENUM.GamePanelType fromPanel;
/// <summary>
/// The slot in the active party that the use button writes into. OnClicked may move it to the first
/// empty slot.
/// </summary>
private int select_index;

private string m_ID;
public string CharacterID { get { return m_ID; } }
#endregion private param.

#region public param
public StarControl mStarControl;
public StarControl mQualityControl;
public Text level_Text;
#endregion public param

#region private param.
public RawImage characterName_Texture;
public GameObject powerRect_Obj;
public GameObject gotPage_Obj;
public GameObject collectPage_Obj;
public Image charBg_Image;
public GameObject lock_Obj;
public Image lockWord_Image;
public GameObject particle_obj;
public GameObject charDetail_Btn;
public GameObject redPoint_Obj;
/// <summary>
/// Stored by SetUnitInfo so the asynchronous texture callback in SetUnitTexture can pick the right
/// tint.
/// </summary>
private bool isInCollectTab = false;

public Image whiteBack_Image;
public Image white_Image;
public Image yellow_Image;
public ParticleSystem explosion_Particle;

Vector2 defualtPosi = new Vector2 (-60, -105);
/// <summary>
/// True after textures are requested for m_ID. It is cleared when the ID changes or the textures
/// are cleaned, which lets OnBecameVisible load them again.
/// </summary>
private bool isAlreadySet = false;
#endregion private param.

#region unity function
/// <summary>
/// All three buttons route to OnClicked, which tells them apart by the object passed in.
/// </summary>
void Start() 
{
	EventListener.Get(use_Obj).onClick = OnClicked;
	EventListenerScroll.Get(charDetail_Btn).onClick = OnClicked;
	EventListener.Get(lock_Obj).onClick = OnClicked;
	EventListener.Get (charDetail_Btn).onDrag = OnDrag;
}

/// <summary>
/// The IReset hook only drops the loaded textures.
/// </summary>
public void Reset ()
{
	CleanUnitTexture();
}

/// <summary>
/// The invisibility countdown, driven by OnBecameInvisible and OnBecameVisible.
/// </summary>
private bool startCountInvisible = false;
private float countTime = 0;
private const float cleanTime = 3.0f;
/// <summary>
/// CleanUnitTexture clears startCountInvisible, so the cleanup runs once per invisible period.
/// countTime is reset only when the card becomes visible again.
/// </summary>
void Update()
{
	if (startCountInvisible) {
		countTime += Time.deltaTime;
		if (countTime >= cleanTime) {
			CleanUnitTexture();
		}
	}
}
#endregion unity function

#region main function
public void SetFromPanel(ENUM.GamePanelType type, int index)
{
	select_index = index;
	fromPanel = type;
}

/// <summary>
/// Clearing m_ID also means a later ID passed to SetUnitInfo counts as changed.
/// </summary>
public void SetEmpty()
{
	noCharacter_Obj.SetActive(true);
	redPoint_Obj.SetActive(false);
	character_Obj.SetActive(false);
	m_ID = string.Empty;
}

/// <summary>
/// The name is set only when the player has data for this unit; otherwise name_Text keeps its
/// earlier text. The isCollect branch reads the player's unit data for id directly, so it expects
/// that data to exist.
/// </summary>
public void SetUnitInfo(string id, bool isCollect, bool redpoint = false)
{
	isInCollectTab = isCollect;
	// A new ID marks the textures as stale, so the next visibility event reloads them.
	if(id != m_ID)
	{
		m_ID = id;
		isAlreadySet = false;
	}
	if(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.ContainsKey(id))
	{
		string characterName = Localization.GetString(MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(id).name.ToString());
		string qualityTag = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(id).quality_lv.ToString()).quality_tag;
		name_Text.text = characterName + (Utility.StringCheck(qualityTag) ? qualityTag : string.Empty);
	}
	bool isCharacterHave = MonoBehaviourSingleton<DataManager>.Instance.HasCharacter(id);
	redPoint_Obj.SetActive(redpoint);
	uncollected_Obj.SetActive(!isCharacterHave);
	character_Obj.SetActive(true);
	gotPage_Obj.SetActive(isCollect);
	collectPage_Obj.SetActive(!isCollect);
	if(isCollect)
	{
		name_Text.color = CONST.characterQualityDic[(ENUM.CharacterQuality)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(id).quality_lv.ToString()).equip_frame];
		APIClass.Player_Unit.Unit_Data characterdata = MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(CharacterID);
		APIClass.Master_Data_Seldom.Quality_Disp_Data _qualityDispMaster = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(characterdata.quality_lv.ToString());
		mStarControl.SetAmount((int)characterdata.star_lv);
		level_Text.text = "Lv." + characterdata.lv;
		lock_Obj.SetActive(false);
		SetCollectedInfo();
	}
	else
	{
		mStarControl.SetAmount(0);
		level_Text.text = string.Empty;
		lock_Obj.SetActive(true);
		SetUncollectedInfo();
	}
}

/// <summary>
/// The texture is hidden and made fully transparent before loading, so the old character does not
/// show while the new one loads. isAlreadySet becomes true right away, before either load callback
/// has run.
/// </summary>
public void SetUnitTexture(string id)
{
    character_Texture.gameObject.SetActive(false);
	character_Texture.color = new Color(0f, 0f, 0f, 0f);
	character_Texture.transform.localPosition = defualtPosi;
	characterName_Texture.gameObject.SetActive(false);
	grade_Image.gameObject.SetActive(true);
    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(id, character_Texture, false, () => {
        // Outside the collect tab the portrait is tinted grey: alpha 178/255 when there are enough
        // fragments to unlock, 200/255 when there are not. The name is at half alpha when there
        // are not enough.
        if (!isInCollectTab)
        {
            int currentNum = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterFrag(m_ID);
            int targetNum = (int)MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(m_ID).frag_replace;
            if (currentNum >= targetNum)
            {
                characterName_Texture.color = new Color(1f, 1f, 1f, 1f);
                character_Texture.color = new Color(80f / 255f, 80f / 255f, 80f / 255f, 178f / 255f);
            }
            else
            {
                characterName_Texture.color = new Color(1f, 1f, 1f, 0.5f);
                character_Texture.color = new Color(80f / 255f, 80f / 255f, 80f / 255f, 200f / 255f);
            }
        }
        else
        {
            character_Texture.color = Color.white;
        }
    });
    MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(ENUM.CharDisplayType.narrow, id, character_Texture);
    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterName(id, characterName_Texture, false, () => {
        characterName_Texture.SetNativeSize();
        characterName_Texture.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
    });
	isAlreadySet = true;
}

/// <summary>
/// Dropping both textures and clearing isAlreadySet means the next OnBecameVisible with a valid ID
/// loads them again.
/// </summary>
public void CleanUnitTexture()
{
    character_Texture.gameObject.SetActive(false);
	characterName_Texture.gameObject.SetActive(false);
	grade_Image.gameObject.SetActive(false);
	characterName_Texture.texture = null;
	character_Texture.texture = null;
	startCountInvisible = false;
	isAlreadySet = false;
}

/// <summary>
/// The unit's quality level maps through quality_disp_data to a frame quality. Entries 0 and 1 of
/// that quality's gradient pair become the background's two gradient colours.
/// </summary>
private void SetTalent(string mid)
{
    grade_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.GetTalentImage(mid);
    charBg_Image.gameObject.GetComponent<Gradient>().vertex1 = CONST.characterQualityGradientDic[(ENUM.CharacterQuality)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(mid).quality_lv.ToString()).equip_frame][0];
    charBg_Image.gameObject.GetComponent<Gradient>().vertex2 = CONST.characterQualityGradientDic[(ENUM.CharacterQuality)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(mid).quality_lv.ToString()).equip_frame][1];
}

public void UpdataPower(bool red)
{
	// Refreshes the power value and the red dot without rebuilding the rest of the card.
	MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(powerRect_Obj, Localization.GetString("036000033"), MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(m_ID).power.ToString());
	redPoint_Obj.SetActive(red);
}

private void SetCollectedInfo()
{
	MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(powerRect_Obj, Localization.GetString("036000033"), MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(m_ID).power.ToString());
	// Membership is checked against the player's active party (use_party).
	bool isInParty = MonoBehaviourSingleton<DataManager>.Instance.IsCharacterInParty(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString(), m_ID);

	SetTalent(m_ID);

	charBg_Image.sprite = null;
	characterName_Texture.color = Color.white;
	character_Texture.color = Color.white;

	// The unused marker appears only when the card was opened from the Party panel and the
	// character is not in the active party.
	if(fromPanel == ENUM.GamePanelType.Party)
	{
		if(isInParty)
		{
			unused_Obj.SetActive(false);
		}
		else
		{
			unused_Obj.SetActive(true);
		}
	}
	else
	{
		unused_Obj.SetActive(false);
	}

	crewStamp_Image.gameObject.SetActive(isInParty);
}

private void SetUncollectedInfo()
{
	int currentNum = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterFrag(m_ID);
	int targetNum = (int)MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(m_ID).frag_replace;

	crewStamp_Image.gameObject.SetActive(false);
	Utility.GetComponent<Text>(uncollected_Obj, "FragmentBar/Amount_Text").text = currentNum + "/" + targetNum;

    // Fill is current divided by required. For example, 3 of 10 gives 0.3. With 0 fragments the
    // fill is 0 without dividing.
    fragBar_Image.fillAmount = currentNum > 0 ? (float)currentNum / (float)targetNum : 0;

    unused_Obj.SetActive(false);
    grade_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.GetTalentImage(m_ID);

	// With enough fragments the card shows the unlock art, a white gradient and particles.
	// Otherwise it shows the lock icon and a dark gradient.
	if(currentNum >= targetNum)
	{
		characterName_Texture.color = new Color(1f, 1f, 1f, 1f);
		character_Texture.color = new Color(80f/255f, 80f/255f, 80f/255f, 178f/255f);
		charBg_Image.color = Color.white;
		charBg_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_chr_unlock_bottom");
		charBg_Image.gameObject.GetComponent<Gradient>().vertex1 = new Color(1, 1, 1);
		charBg_Image.gameObject.GetComponent<Gradient>().vertex2 = new Color(1, 1, 1);
		particle_obj.SetActive(true);
		lockWord_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_chr_unlock");
	}
	else
	{
		characterName_Texture.color = new Color(1f, 1f, 1f, 0.5f);
		character_Texture.color = new Color(80f/255f, 80f/255f, 80f/255f, 200f/255f);
		charBg_Image.color = Color.white;
		charBg_Image.sprite = null;
		charBg_Image.gameObject.GetComponent<Gradient>().vertex1 = new Color(70f/255f, 70f/255f, 55f/255f);
		charBg_Image.gameObject.GetComponent<Gradient>().vertex2 = new Color(195f/255f, 170f/255f, 165f/255f);
		particle_obj.SetActive(false);
		lockWord_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("equipment_icon_lock");
	}
}
#endregion main function

#region button event
void OnDrag(GameObject go, Vector2 delta)
{
	// Dragging the detail button closes an open detail frame.
	if(MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<PartyUnitSelect_Main>(ENUM.GamePanelType.PartyUnitSelect, ENUM.PanelType.Main).isShowDetail)
	{
		MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<PartyUnitSelect_Main>(ENUM.GamePanelType.PartyUnitSelect, ENUM.PanelType.Main).ShowDetailFrame(0.0f, string.Empty);
	}
}

void OnClicked(GameObject go)
{
	// All clicks are ignored while the selection panel's isShowing is true, which LockOnShow sets
	// during the unlock animation.
	if(!MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<PartyUnitSelect_Main>(ENUM.GamePanelType.PartyUnitSelect, ENUM.PanelType.Main).isShowing)
	{
		if(go == charDetail_Btn)
		{
			// gotPage_Obj is active only for collected cards. When opened from Party, the
			// PartyUnitInfo panel is shown by the check below instead of the detail frame.
			if(gotPage_Obj.activeSelf)
			{
				if(fromPanel == ENUM.GamePanelType.Party)
				{

				}
				else
				{
					MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<PartyUnitSelect_Main>(ENUM.GamePanelType.PartyUnitSelect, ENUM.PanelType.Main).ShowDetailFrame(gameObject.transform.position.x, m_ID);
				}
			}
			else
			{
				MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.PartyUnitInfo, ENUM.PanelType.Main, new object[]{ m_ID });
				MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.PartyUnitInfo, 0.0f);
			}

			if(fromPanel == ENUM.GamePanelType.Party)
			{
				MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.PartyUnitInfo, ENUM.PanelType.Main, new object[]{ m_ID });
				MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.PartyUnitInfo, 0.0f);
			}
		
		}
		else if(go == use_Obj)
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

			// If the chosen slot holds 0, the first slot holding 0 is used instead. For example,
			// with the party [5, 0, 0] and select_index 2, the character goes into slot 1.
			if(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString()][select_index] == 0)
			{
				for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString()].Length; i++) 
				{
					if(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString()][i] == 0)
					{
						select_index = i;
						break;
					}
				}
			}
		
			// m_ID must be a numeric string, because int.Parse throws otherwise.
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString()][select_index] = int.Parse(m_ID);

			MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<PartyUnitSelect_Main>(ENUM.GamePanelType.PartyUnitSelect, ENUM.PanelType.Main).ResetCharObj();

			MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Party_Main>(ENUM.GamePanelType.Party, ENUM.PanelType.Main).SetAllInfo(m_ID, select_index);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Party, 0.0f);
        }
		else if(go == lock_Obj)
		{
			int currentNum = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterFrag(m_ID);
			int targetNum = (int)MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(m_ID).frag_replace;

			// The merge request is sent only when there are enough fragments. Otherwise a toast is
			// shown.
			if(currentNum >= targetNum)
			{
				MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit_Merge_Fragment(int.Parse(m_ID), OnPlayerUnitMergeFragment, true, null);
			}
			else
			{
				MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("016000048"), 1.0f);
			}
		}
	}
}

/// <summary>
/// The unlock animation plays only if the server reports success.
/// </summary>
void OnPlayerUnitMergeFragment(bool isSuccess, int errorCode, object userData)
{
	if(isSuccess)
	{
		LockOnShow();
	}
}

/// <summary>
/// Setting isShowing blocks clicks on every card. The sequence fades the white overlay in over 1
/// second, hides the lock and plays a sound, then snaps the overlay clear, fires the explosion
/// particles, and waits 1.5 seconds. Only then does it deduct frag_replace fragments locally and
/// switch the panel to the get page.
/// </summary>
void LockOnShow()
{
	MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<PartyUnitSelect_Main>(ENUM.GamePanelType.PartyUnitSelect, ENUM.PanelType.Main).isShowing = true;

	yellow_Image.gameObject.SetActive(true);
	whiteBack_Image.gameObject.SetActive(true);

	Sequence s =  DOTween.Sequence();
	s.Append (white_Image.DOColor (new Color (1f, 1f, 1f, 1f), 1f))
		.AppendCallback (delegate()
		{
			lock_Obj.SetActive (false);
			particle_obj.SetActive (false);
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect ("sys_sh_un01");
		})
		.Append (white_Image.DOColor (new Color (1f, 1f, 1f, 0f), 0f))
		.AppendCallback (delegate() { explosion_Particle.Play (); })
		.AppendInterval (1.5f)
		.AppendCallback (delegate()
		{
			yellow_Image.gameObject.SetActive (false);
	        MonoBehaviourSingleton<DataManager>.Instance.DeductCharacterFrag(m_ID, (int)MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(m_ID).frag_replace);
			MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<PartyUnitSelect_Main>(ENUM.GamePanelType.PartyUnitSelect, ENUM.PanelType.Main).turnToGetPage(m_ID);
		});
}

/// <summary>
/// Cancels any pending cleanup and loads textures only if they are not already set and the card has
/// an ID.
/// </summary>
void OnBecameVisible()
{
    startCountInvisible = false;
    countTime = 0f;
    if (!isAlreadySet && Utility.StringCheck(m_ID))
    {
        SetUnitTexture(m_ID);
    }
}

/// <summary>
/// Starts the 3-second countdown that Update uses to free the textures.
/// </summary>
void OnBecameInvisible()
{
    startCountInvisible = true;
}
#endregion button event
}
