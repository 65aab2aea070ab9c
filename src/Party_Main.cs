/*
 * Shows one party member's page: a name tinted by quality, one star per star level, a portrait
 * that can be switched to an animated Spine model, pooled equipment slots and a list of up to six
 * fates with a pop-up detail. In() picks the character, queues portrait, name, head and
 * equipment-icon loads for every member of every party, and builds the page only in the Preload
 * callback. SetMiddleCharInfo fills the centre, then asks the server for fate data; OnQueryFate
 * fills the fate list and the left info panel when the reply succeeds. OnOut clears the images and
 * returns pooled stars and equipment slots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;
using ElneRo;

//隊伍主頁
public class Party_Main : GamePanel 
{
	/// <summary>
	/// Pool key under which the spawned equipment slots are kept in m_EquipObjList.
	/// </summary>
	readonly string EQUIP_OBJ_NAME = "Party_Main";
	public Text name_Text;
	public Image rare_Sprite;
	public RawImage char_Texture;
	public RawImage background_rawImage;
	public GameObject star_obj;
	/// <summary>
	/// Static, so every instance of this panel shares one list of spawned star objects. Reset and
	/// OnOut despawn it under the "Star_Grid" key.
	/// </summary>
	public static List<GameObject> m_slotObjects = new List<GameObject>();
	public GameObject charInfo_btn;
	public GameObject changeChar_btn;
	public GameObject charForging_btn;
	Dictionary<string , Vector2 > fakeUnitPos = new Dictionary<string, Vector2 >();
	public Party_CharInfo charInfo;
	public APIClass.Master_Data_Seldom.Char_Quality_Data quality_data;
	public APIClass.Master_Data_Seldom.Char_Rarity_Data rarity_data;
	public APIClass.Master_Data_Char.Char_Equip_Data char_equip_data;
	public APIClass.Master_Data_Seldom.Equip_Data equip_data;
	public APIClass.Master_Data_Seldom.Equip_Level_Data equip_lv_data;
	public APIClass.Master_Data_Seldom.Equip_Quality_Data equip_Quality_data;
	public APIClass.Master_Data_Seldom.Equip_Rarity_Data equip_rarity_data;
	public int char_id;
	public int nowUseParty=0 ;
	
	/// <summary>
	/// Party slot index. The change-character button passes it to the unit-select panel.
	/// </summary>
	public int selectindex = 0;
	public GameObject equip_Obj;
	public RawImage charName_Texture;
	//SD人物
	public GameObject changeSD_btn;

	public Text[] fate_Text;
	public Text Fate_Title_Text;
	/// <summary>
	/// Length in seconds of one loop of the SetButtonEffect tween.
	/// </summary>
	float duration = 3f;//開關
	float delayTime = 1f;
	float end_x = 1f;
	public SkeletonGraphic spine_Skeleton;
	/// <summary>
	/// True while the flat portrait is the chosen view and false while the Spine model is. The SD
	/// button flips it.
	/// </summary>
	bool isRawImage = true;
	//羈絆細項顯示
	public GameObject fateDetail_obj;
	public Text fateName_Text;
	public Text fateDescription_Text;
	public Text fateEffect_Text;
	/// <summary>
	/// One flag per fate slot: 1 when every entry in that fate's fate_list is non-zero, otherwise
	/// 0. It sets the label's colour.
	/// </summary>
	int[] fateOpen = new int[6];
	/// <summary>
	/// Set true only after the open tween finishes and false only after the close tween finishes.
	/// </summary>
	bool isShowfateDetail ;
	List<GameObject> m_EquipObjList = new List<GameObject>();

	/// <summary>
	/// Local position the portrait is moved to before SetCharTexture places it.
	/// </summary>
	private Vector2 defaultPosi= new Vector2(-27,11);//前菜位置
	void Start () 
	{
		Fate_Title_Text.text = Localization.GetString("036000115");
		Utility.GetComponent<Text>(changeChar_btn,"Btn_Text").text = Localization.GetString("036000117");
		Utility.GetComponent<Text>(charForging_btn,"Btn_Text").text = Localization.GetString("036000118");
		// All four buttons share one handler, which branches on the button object that was
		// clicked.
		EventListener.Get(charInfo_btn).onClick+= OnClickFunction;
		EventListener.Get(changeChar_btn).onClick+= OnClickFunction;
		EventListener.Get(charForging_btn).onClick+= OnClickFunction;
		EventListener.Get(changeSD_btn).onClick+= OnClickFunction;

		for( int i = 0 ; i < fate_Text.Length ; i ++ )
		{
			// The fate labels act as buttons. SetCharFate renames each label to its fate id, and
			// OnClickFate reads that name back.
			EventListener.Get( fate_Text[i].gameObject ).onClick += OnClickFate;
		}
	}

	
	// Update is called once per frame
	void Update () 
	{
		// Any left press anywhere closes an open detail. This includes a press on a fate label.
		// The flag becomes true only when the open tween ends, so the press that opened the detail
		// cannot close it again.
		if( Input.GetMouseButtonDown(0) && isShowfateDetail )
		{
			HideFateDetail();
		}
	}

	public override void In()
	{
		// A char_id of 0 means none was given through SetInfo. The first entry of the party named
		// by use_party is then used. The party key is use_party as a string.
		if( char_id == 0 )
		{
			char_id = GameAPI.Instance.GetPlayer_Party().party_data[GameAPI.Instance.GetPlayer_Party().use_party.ToString()][0];
		}

		isShowfateDetail = false;
		// Scale zero hides the detail. ShowFateDetail grows it back to 1.
		fateDetail_obj.transform.localScale = new Vector3(0,0,0);
		char_Texture.gameObject.SetActive(false);
		AssetBundleManager.Instance.LoadBackground("member_background2",background_rawImage);

		List<int> preloadCharIDs = new List<int>();

		// 讀取隊伍角色圖片
		foreach(string party_key in GameAPI.Instance.GetPlayer_Party().party_data.Keys)
		{
			for(int i=0;i<GameAPI.Instance.GetPlayer_Party().party_data[party_key].Length;i++)
			{
				// A value of 0 is an empty slot and is skipped. preloadCharIDs stops a character
				// who appears in several parties from being queued more than once.
				if(GameAPI.Instance.GetPlayer_Party().party_data[party_key][i]!=0 && !preloadCharIDs.Contains(GameAPI.Instance.GetPlayer_Party().party_data[party_key][i]) )
				{
					AssetBundleManager.Instance.LoadCharacter(GameAPI.Instance.GetPlayer_Party().party_data[party_key][i].ToString());
					AssetBundleManager.Instance.LoadCharacterName(GameAPI.Instance.GetPlayer_Party().party_data[party_key][i].ToString());
						AssetBundleManager.Instance.LoadCharacterHead(GameAPI.Instance.GetPlayer_Party().party_data[party_key][i].ToString());
					preloadCharIDs.Add(GameAPI.Instance.GetPlayer_Party().party_data[party_key][i]);
				}

			}
		}

		// 讀取武器圖片
		foreach(int id in preloadCharIDs)
		{
			// For each character, these twelve lines queue the icon of every item in its equip
			// record: weapon, clothes, artifact_a, artifact_b, medal and seal, each with its awake
			// form. The id is found in char_equip_data and resolved through equip_data to its
			// icon_resource.
			AssetBundleManager.Instance.LoadUI(GameAPI.Instance.GetMaster_Data_Seldom().equip_data.GetData((string)GameAPI.Instance.GetMaster_Data_Char().char_equip_data.GetData(id.ToString()).weapon).icon_resource);
			AssetBundleManager.Instance.LoadUI(GameAPI.Instance.GetMaster_Data_Seldom().equip_data.GetData((string)GameAPI.Instance.GetMaster_Data_Char().char_equip_data.GetData(id.ToString()).weapon_awake).icon_resource);
			AssetBundleManager.Instance.LoadUI(GameAPI.Instance.GetMaster_Data_Seldom().equip_data.GetData((string)GameAPI.Instance.GetMaster_Data_Char().char_equip_data.GetData(id.ToString()).clothes).icon_resource);
			AssetBundleManager.Instance.LoadUI(GameAPI.Instance.GetMaster_Data_Seldom().equip_data.GetData((string)GameAPI.Instance.GetMaster_Data_Char().char_equip_data.GetData(id.ToString()).clothes_awake).icon_resource);
			AssetBundleManager.Instance.LoadUI(GameAPI.Instance.GetMaster_Data_Seldom().equip_data.GetData((string)GameAPI.Instance.GetMaster_Data_Char().char_equip_data.GetData(id.ToString()).artifact_a).icon_resource);
			AssetBundleManager.Instance.LoadUI(GameAPI.Instance.GetMaster_Data_Seldom().equip_data.GetData((string)GameAPI.Instance.GetMaster_Data_Char().char_equip_data.GetData(id.ToString()).artifact_a_awake).icon_resource);
			AssetBundleManager.Instance.LoadUI(GameAPI.Instance.GetMaster_Data_Seldom().equip_data.GetData((string)GameAPI.Instance.GetMaster_Data_Char().char_equip_data.GetData(id.ToString()).artifact_b).icon_resource);
			AssetBundleManager.Instance.LoadUI(GameAPI.Instance.GetMaster_Data_Seldom().equip_data.GetData((string)GameAPI.Instance.GetMaster_Data_Char().char_equip_data.GetData(id.ToString()).artifact_b_awake).icon_resource);
			AssetBundleManager.Instance.LoadUI(GameAPI.Instance.GetMaster_Data_Seldom().equip_data.GetData((string)GameAPI.Instance.GetMaster_Data_Char().char_equip_data.GetData(id.ToString()).medal).icon_resource);
			AssetBundleManager.Instance.LoadUI(GameAPI.Instance.GetMaster_Data_Seldom().equip_data.GetData((string)GameAPI.Instance.GetMaster_Data_Char().char_equip_data.GetData(id.ToString()).medal_awake).icon_resource);
			AssetBundleManager.Instance.LoadUI(GameAPI.Instance.GetMaster_Data_Seldom().equip_data.GetData((string)GameAPI.Instance.GetMaster_Data_Char().char_equip_data.GetData(id.ToString()).seal).icon_resource);
			AssetBundleManager.Instance.LoadUI(GameAPI.Instance.GetMaster_Data_Seldom().equip_data.GetData((string)GameAPI.Instance.GetMaster_Data_Char().char_equip_data.GetData(id.ToString()).seal_awake).icon_resource);
		}

		// The page is built and base.In() is called only inside this callback, after the queued
		// loads. Moving these calls out of the callback would let them run before the loads
		// complete.
		AssetBundleManager.Instance.Preload( delegate
		{
			spine_Skeleton.gameObject.SetActive(false);
			PopulateEquipInfo( char_id.ToString() );
			SetMiddleCharInfo();
			base.In();
		},true,false,0);

	}

	protected override void OnIn()
	{
		// Runs each time the panel enters and registers GameLobby through AddPastPanel.
		PanelManager.Instance.AddPastPanel(ENUM.GamePanelType.GameLobby);
	}

	protected override void OnOut()
	{
		// Drops the references to the images and the skeleton data asset, then returns the pooled
		// equipment slots and stars.
		rare_Sprite.sprite = null;
		char_Texture.texture = null;
		charName_Texture.texture = null;
		spine_Skeleton.skeletonDataAsset = null;

		PoolManager.Instance.DespawnList( EQUIP_OBJ_NAME , m_EquipObjList );
		PoolManager.Instance.DespawnList( "Star_Grid" , m_slotObjects );
	
	}

	public override void SetInfo(params object[] _data)
	{
		// _data[0] is the character id and _data[1] is the party in use. A char_id of 0 makes In()
		// fall back to the party's first member.
		char_id 	= Utility.LoadInt(_data[0],0);
		nowUseParty = Utility.LoadInt(_data[1],0);
	}

	public void SetAllInfo(string mid ,int mindex)
	{
		// int.Parse throws if mid is not numeric. Unlike In(), this refreshes the page at once,
		// with no preload step.
		char_id = int.Parse(mid);
		selectindex  = mindex ;
		PopulateEquipInfo( char_id.ToString() );
		SetMiddleCharInfo();    
        spine_Skeleton.gameObject.SetActive(false);
	}

	void SetMiddleCharInfo()
	{
		// The quality row is looked up with key quality_lv + 1. For example, quality_lv 2 reads
		// row "3". The rarity row uses star_lv unchanged.
		quality_data	= GameAPI.Instance.GetMaster_Data_Seldom().char_quality_data.GetData( ( (int)(GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(char_id.ToString()).quality_lv ) + 1).ToString() ) ;
		rarity_data		= GameAPI.Instance.GetMaster_Data_Seldom().char_rarity_data.GetData( GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(char_id.ToString()).star_lv.ToString() );
		SetCharInfo ();
		// The fate query returns through OnQueryFate. The fate list and the left panel change only
		// after it succeeds.
		GameAPI.Instance.Player_Query_Fate(char_id , OnQueryFate );
	}

	void SetCharFate()
	{
        //先取得資料排序
        string[] fateID = new string[6];
		int i =0;
		// Slots are filled in the order the dictionary returns its keys. fateID and fateOpen have
		// six slots, so more than six keys would run past the arrays.
		foreach(string key in GameAPI.Instance.GetPlayer_Query_Fate().fate_data.data_Dict.Keys)
		{
			fateID[i] = key;
			foreach( string key2 in GameAPI.Instance.GetPlayer_Query_Fate().fate_data.GetData(key).fate_list.Keys )
			{
				// The first zero entry marks the fate as closed and ends the inner loop. For
				// example, values {1,0,1} give 0 and {1,1} give 1. With an empty fate_list, the
				// slot keeps whatever value it held before.
				if( GameAPI.Instance.GetPlayer_Query_Fate().fate_data.GetData(key).fate_list[key2] == 0 )
				{
					fateOpen[i] = 0;
					break;
				}
				fateOpen[i]=1;
			}
			i++;
		}

		//擺上羈絆列表(順序為取得資料順序)
		for(int j=0;j<fate_Text.Length;j++)
		{
			// OnClickFate passes this name to SetFateDetail, which uses it as the fate id.
			fate_Text[j].gameObject.name = fateID[j];
			fate_Text[j].text = Localization.GetString(GameAPI.Instance.GetMaster_Data_Char().fate_data.GetData(fateID[j]).name);
			fate_Text[j].color = fateOpen[j]==1?( Color.white ):( Color.gray );
		}
	}

	void SetLeftCharInfo()
	{
		charInfo.SetChar( char_id.ToString() );
	}

	public void SetCharInfo()
	{
		// Despawns the old stars first, so CreateStar does not add to the stars of the previous
		// character.
		Reset();

		int quality_lv = (int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(char_id.ToString()).quality_lv;
		int star_lv = (int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(char_id.ToString()).star_lv;
		// quality_disp_data holds the colour as hex without "#". If parsing fails, the name keeps
		// its previous colour and a log line is written.
		string m_color = "#"+GameAPI.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(quality_lv.ToString()).color;
		Color targetCol ;
		if( ColorUtility.TryParseHtmlString( m_color , out targetCol ) )
		{
			name_Text.color = targetCol;
		}
		else
		{
			Debug.Log( "色碼錯誤" );
		}
		int tempStarLv = GameAPI.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(quality_lv.ToString()).quality_star ;
		// A quality_star of 2 appends " + 2" to the name. A quality_star of 0 or less appends
		// nothing.
		string showStarLv = tempStarLv > 0 ? (" + "+ tempStarLv ) : string.Empty ;
		name_Text.text = Localization.GetString( GameAPI.Instance.GetMaster_Data_Char().character_data.GetData(char_id.ToString()).name.ToString() ) + showStarLv ;
		rare_Sprite.sprite = SpriteManager.Instance.GetTalentImage( char_id.ToString() );
		AssetBundleManager.Instance.LoadCharacter(char_id.ToString(),char_Texture);
		// SetNativeSize runs in the load callback, so the name image takes the size of the texture
		// once that texture has arrived.
		AssetBundleManager.Instance.LoadCharacterName(char_id.ToString() , charName_Texture , false , delegate {
			charName_Texture.SetNativeSize();
		});
		char_Texture.transform.localPosition =defaultPosi;//前菜位置
		// The texture stays hidden until the loader has filled it, which shows it. SetCharTexture places the wide portrait.
		char_Texture.gameObject.SetActive(false);
		GameManager.Instance.SetCharTexture(ENUM.CharDisplayType.wide , char_id.ToString() , char_Texture);

		CreateStar ( star_lv );
	}

	public void SetButtonEffect( Image effect  , float end_pos)
	{
		//位移動畫::設定初始座標
		RectTransform tranRect = effect.rectTransform;
		var target_posi = effect.GetComponent<RectTransform>().anchoredPosition3D;
		// Moves the image along X by end_pos over duration seconds. It loops forever and jumps
		// back to the start on every loop. The tween is not stored, so nothing here stops it.
		Tweener moveBack01 = effect.rectTransform.DOMoveX( tranRect.position.x + end_pos ,  duration ).SetLoops( -1 , LoopType.Restart );
	}

	private void PopulateEquipInfo( string charID )
	{
		APIClass.Player_Unit.Unit_Data unit_Data = GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(charID);
		// The previous slots go back to the pool before the new ones are spawned, so switching
		// characters does not add more slots.
		PoolManager.Instance.DespawnList( EQUIP_OBJ_NAME , m_EquipObjList );
		for( int i = 0 ; i < unit_Data.equip_info.Length ; i++ ){
			GameObject obj				= PoolManager.Instance.SpawnInList( EQUIP_OBJ_NAME , equip_Obj , m_EquipObjList) ;
			// The loop index is used as the object name and as the EquipType. This assumes
			// equip_info is ordered like the EquipType values. OnClickEquip parses the name back
			// into the index.
			obj.name 					= i.ToString();
			EquipControl equip_control	= obj.GetComponent<EquipControl>();
			CLASS.EquipInfo equipInfo	= new CLASS.EquipInfo( charID , (ENUM.EquipType)i );
			equip_control.SetEquip(equipInfo);
			// Uses = rather than +=, so a pooled slot that is spawned again keeps only one click
			// handler.
			EventListener.Get(obj).onClick = OnClickEquip;
			obj.SetActive(true);
		}
	}

	public void OnClickEquip( GameObject go )
	{
		CLASS.EquipInfo equipInfo	= new CLASS.EquipInfo( char_id.ToString() , (ENUM.EquipType)Utility.LoadInt(go.name) );
		// Clicks on locked equipment do nothing. Otherwise the Equip panel's main and bottom parts
		// receive the slot and character before the panel is shown.
		if(!equipInfo.isLock)
		{
			PanelManager.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip, ENUM.PanelType.Main).SetFocusEquipIndex(Utility.LoadInt(go.name) , char_id.ToString() ); //info面版
			PanelManager.Instance.GetPanelScript<Member_Bot>(ENUM.GamePanelType.Equip, ENUM.PanelType.Bottom).SetCharacteID(char_id.ToString());
			PanelManager.Instance.SetPanelInfo( ENUM.GamePanelType.Equip , ENUM.PanelType.Bottom , char_id);//3DModel面版
			PanelManager.Instance.ShowPanel( ENUM.GamePanelType.Equip );
		}
	}

	private void CreateStar( int star_lv )
	{
		// A negative star_lv returns at once. A star_lv of 0 spawns no stars.
		if( star_lv < 0 )
		{
			return;
		}

		for( int i = 0 ; i < star_lv ; i ++ )
		{
			var slot = PoolManager.Instance.SpawnInList( "Star_Grid" , star_obj , m_slotObjects ) ;
			slot.SetActive(true);
		}
	}

	private void Reset()
	{
		PoolManager.Instance.DespawnList( "Star_Grid" , m_slotObjects );
	}

	void OnClickFate (GameObject btn)
	{
		for( int i = 0 ; i < fate_Text.Length ; i ++ )
		{
			// The detail opens only while no detail is showing. With one open, Update closes it on
			// the next press instead.
			if( btn == fate_Text[i].gameObject && !isShowfateDetail )
			{
				SetFateDetail( btn.name );
				ShowFateDetail( fate_Text[i].transform.position );
			}
		}
	}

	/// <summary>
	/// 顯示細項
	/// </summary>
	void ShowFateDetail(Vector3 posi)
	{
		fateDetail_obj.transform.position = posi;
		var seqMove = DOTween.Sequence();
		// The flag is set in the callback after the 0.25 s scale, not when the tween starts.
		seqMove.Append(fateDetail_obj.transform.DOScale(new Vector3(1,1,1),0.25f)).SetEase(Ease.OutBack).AppendCallback(()=>{
			isShowfateDetail = true;
		});
	}
	/// <summary>
	/// 隱藏細項
	/// </summary>
	void HideFateDetail()
	{
		var seqMove = DOTween.Sequence();
		seqMove.Append(fateDetail_obj.transform.DOScale(new Vector3(0,0,0),0.25f)).SetEase(Ease.OutBack).AppendCallback(()=>{
			isShowfateDetail = false;
		});
	}
	/// <summary>
	/// 按標籤生成顯示資訊
	/// </summary>
	/// <param name="fate_ID">Fate_ID.</param>
	void SetFateDetail( string fate_ID )
	{
		var fate_Data = GameAPI.Instance.GetMaster_Data_Char().fate_data.GetData( fate_ID );
		fateName_Text.text = Localization.GetString(fate_Data.name);
		var m_parameter = new string[fate_Data.para_list.Length];

		// Type 1 lists characters. Each non-"0" entry is a character id, shown light blue if the
		// player owns that unit and grey if not. The bonus is shown green only when every listed
		// unit is owned. Entries of "0" leave m_parameter null. Types 2 and 3 read para_list[0] as
		// an EquipType and light the item and effect when equip_info[0][2] is at least 1. Type 2
		// shows a fixed localized effect text, and type 3 shows the property bonus. Any other type
		// leaves the effect text as it was.
		switch( fate_Data.type )
		{
			case 1://好友
				bool allLight = true;
				for( int i = 0 ; i < fate_Data.para_list.Length ; i++ )
				{
					if( fate_Data.para_list[i] != "0" )
					{
						m_parameter[i]	= Localization.GetString(GameAPI.Instance.GetMaster_Data_Char().character_data.GetData(fate_Data.para_list[i]).name);
						m_parameter[i]	= SetStringColor( m_parameter[i] , GameAPI.Instance.GetPlayer_Unit().unit_data.ContainsKey(fate_Data.para_list[i]) , "60FDFB" );
						if( !GameAPI.Instance.GetPlayer_Unit().unit_data.ContainsKey(fate_Data.para_list[i]) )
						{
							allLight = false;
						}
					}
				}
				fateEffect_Text.text = SetStringColor( DataManager.Instance.GetValueTypeString(fate_Data.property) + " ＋ " + DataManager.Instance.GetValueString(fate_Data.property , fate_Data.prop_value) , allLight , "60FD5F");
				break;
			
			case 2://裝備查詢
				bool eqlight = false;
				APIClass.Master_Data_Seldom.Equip_Data equip_data = GameAPI.Instance.GetMaster_Data_Seldom().equip_data.GetData(
					DataManager.Instance.GetEquipName(
						char_id.ToString() , 
						(ENUM.EquipType)int.Parse( fate_Data.para_list[0] ) , 
						GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(char_id.ToString()).equip_info[0][2] )
				);
				m_parameter[0]	= Localization.GetString(equip_data.name);
				m_parameter[0]	= SetStringColor( m_parameter[0] , GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(char_id.ToString()).equip_info[0][2] >= 1  , "60FDFB" );
				fateEffect_Text.text = Localization.GetString("013000081");
				if( GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(char_id.ToString()).equip_info[0][2] >= 1 )
				{
					eqlight = true;
				}
				fateEffect_Text.text = SetStringColor( Localization.GetString("013000081") , eqlight , "60FD5F");
				break;

			case 3://以裝備查詢之不直接增加props
				bool richlight = false;
				APIClass.Master_Data_Seldom.Equip_Data equip_data_1 = GameAPI.Instance.GetMaster_Data_Seldom().equip_data.GetData(
					DataManager.Instance.GetEquipName(
						char_id.ToString() , 
						(ENUM.EquipType)int.Parse( fate_Data.para_list[0] ) , 
						GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(char_id.ToString()).equip_info[0][2] )
				);
				m_parameter[0]	= Localization.GetString(equip_data_1.name);
				m_parameter[0]	= SetStringColor( m_parameter[0] , GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(char_id.ToString()).equip_info[0][2] >= 1 , "60FDFB" );
				if( GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(char_id.ToString()).equip_info[0][2] >= 1 )
				{
					richlight = true;
				}
				fateEffect_Text.text = SetStringColor( DataManager.Instance.GetValueTypeString(fate_Data.property) + " ＋ " + DataManager.Instance.GetValueString(fate_Data.property , fate_Data.prop_value ) , richlight , "60FD5F");
				break;
		}

		// The localized description is filled with the coloured names in m_parameter.
		fateDescription_Text.text = Localization.GetString(fate_Data.description,m_parameter);
		if( fate_Data.type == 1 )
		{
			// For friend fates whose fourth entry is not "0", the fourth name is added after "、".
			// This requires para_list to have at least four entries.
			if( fate_Data.para_list[3] != "0" )
			{
				if( m_parameter.Length >= 4 )
				{
					fateDescription_Text.text = fateDescription_Text.text + "、" + m_parameter[3];
				}
			}

		}
	}

	/// <summary>
	/// Wraps the text in a rich-text colour tag. For example, ("A", false, "60FDFB") returns
	/// "&lt;color=#808080&gt;A&lt;/color&gt;", and light=true uses the given hex instead.
	/// </summary>
	string SetStringColor( string m_text , bool light , string lightColor )
	{
		string color = string.Empty;
		if( light )
		{
			color = "<color=#"+lightColor+">" + m_text + "</color>";
		}
		else
		{
			color = "<color=#808080>" + m_text + "</color>";
		}
		return color;
	}


	public void OnClickFunction( GameObject btn )
	{
		if( btn == charInfo_btn )
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");
			PanelManager.Instance.SetPanelInfo( ENUM.GamePanelType.PartyUnitInfo , ENUM.PanelType.Main , char_id.ToString());
			PanelManager.Instance.ShowPanel( ENUM.GamePanelType.PartyUnitInfo );
		}
		else if( btn == changeChar_btn )
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");
			PanelManager.Instance.SetPanelInfo( ENUM.GamePanelType.PartyUnitSelect , ENUM.PanelType.Main , selectindex );
			PanelManager.Instance.ShowPanel( ENUM.GamePanelType.PartyUnitSelect );
		}
		else if( btn == charForging_btn )
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");
			// The Forging panel's main part also receives GameAPI's Party panel type. Both parts
			// of the panel are set up before ShowPanel.
			PanelManager.Instance.SetPanelInfo( ENUM.GamePanelType.Forging , ENUM.PanelType.Main ,char_id, ENUM.GamePanelType.Party);
			PanelManager.Instance.SetPanelInfo( ENUM.GamePanelType.Forging , ENUM.PanelType.Bottom , char_id);
			PanelManager.Instance.GetPanelScript<Member_Bot>(ENUM.GamePanelType.Forging, ENUM.PanelType.Bottom).SetCharacteID(char_id.ToString());
			PanelManager.Instance.ShowPanel( ENUM.GamePanelType.Forging );
		}
		else if( btn == changeSD_btn )
		{	
			AudioManager.Instance.PlayEffect("sys_ui_con02");

			// Starting from true, the first click selects the Spine view and the next click
			// returns to the portrait.
			isRawImage = !isRawImage;
			if (isRawImage )
			{
				char_Texture.gameObject.SetActive (true);
				spine_Skeleton.gameObject.SetActive (false);
			}
			else
			{
				char_Texture.gameObject.SetActive (false);
				AssetBundleManager.Instance.LoadCharacterSpine(char_id.ToString(),spine_Skeleton,false, delegate() {
					// Hidden again here because the texture loader shows char_Texture when it
					// finishes, and that can happen after the hide above.
					char_Texture.gameObject.SetActive (false);
					spine_Skeleton.Initialize(true);
					spine_Skeleton.AnimationState.SetAnimation(0,"idle",true);
					spine_Skeleton.gameObject.SetActive (true);
				});

			}
		}
	}

	void OnPlayerUnit( bool isSuccess , int errorCode , object mobj )
	{
		if( isSuccess )
		{
		} 
	}

	void OnQueryFate(bool isSuccess , int errorCode ,object mobj ) 
	{
		// On failure nothing changes, so the fate list and the left panel keep what they showed
		// before.
		if( isSuccess )
		{
			SetCharFate();
			SetLeftCharInfo();
		}
	}
	
}
