/*
 * Shows the difficulty choices of one exploration area and lets the player start an exploration on
 * one of them. SetInfo stores the area key. In then loads the master and player exploration data,
 * fills the blessing text and image, and builds one pooled entry per difficulty, calling base.In
 * only after preloading ends. The difficulty entries and the help button share OnClickFunction,
 * which tells them apart by object reference and reads the chosen difficulty key from the entry's
 * name. A choice opens the time-selection popup only when the current party has members and their
 * summed power reaches that difficulty's limit.
 */
using System.Collections.Generic;
using UnityEngine;
using ElneRo;
using UnityEngine.UI;
using APIClass;

    public class ExploreChoiceDifficulty_Main : GamePanel
    {

		#region Custom Variable

		/// <summary>
		/// Pool tag under which the difficulty entries are spawned and despawned.
		/// </summary>
		private readonly string DIFFICULTY_STAGE_OBJECT_TAG = "DIFFICULTY_STAGE_OBJECT_TAG";

		/// <summary>
		/// Entries spawned for the current area; they are despawned and refilled on each
		/// CreateDifficultyObjsAndSetInfo call.
		/// </summary>
		private List<GameObject> m_DifficultyObjList = new List<GameObject>();

		/// <summary>
		/// 難度顯示文字
		/// </summary>
		private Dictionary<string, string> difficultyDisplayStrDic = new Dictionary<string, string>();

		/// <summary>
		/// 難度判斷背景顏色
		/// </summary>
		private Dictionary<string, Color> difficultyDisplayStrColorDic = new Dictionary<string, Color>();
		#endregion

		#region MonoBehaviour
        //參數
        public Text blessingText;
        public Image blessingImage;
        public RawImage background_rawImage;
        public GameObject helpBtnObj;
        public GameObject stageObj;

        /// <summary>
        /// Set by SetInfo and used by CalculateData for both the player and master lookups; it is
        /// also passed on to the time-selection popup.
        /// </summary>
        private string fieldAreaKey;
        private Master_Data_Seldom.Explore_Data exploreData;
        private Master_Data_Seldom.Explore_Level_Data exploreLevelData;
        /// <summary>
        /// Player progress for the area; its map_lv selects the level data row.
        /// </summary>
        private Explore_Get_Explore_List.Explore_Data player_explore_data;

		private void Awake()
		{
			this.RegisterBtnsEvent();
		}

        public override void SetInfo(params object[] _data)
		{
            // Only the first argument is read, and it is indexed directly, so it must be present;
            // string.Empty is the fallback given to Utility.LoadString.
            fieldAreaKey = Utility.LoadString(_data[0], string.Empty);
		}

		public override void In()
		{
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("explore_bg", background_rawImage, true, null);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBGM("adventure_bgm_Loop", null, false, null);

            // CalculateData must run first, because SetBlessing and CreateDifficultyObjsAndSetInfo
            // read the data and the two display dictionaries that it fills.
            this.CalculateData();
            this.SetBlessing();
            this.CreateDifficultyObjsAndSetInfo();
            // base.In is deferred into the preload callback, so the panel's own entry and the
            // smooth BGM start happen only after preloading finishes.
            MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("adventure_bgm_Loop", true, false);
                base.In();
            }, true, false, 0d);
		}

		protected override void OnOut()
		{
			// Drops the blessing sprite reference when the panel leaves; SetBlessing assigns it
			// again on the next In.
			this.blessingImage.sprite = null;
		}

        private void CreateDifficultyObjsAndSetInfo()
        {
            // These texts are set on the stageObj field, which is also the object handed to
            // SpawnInList for every difficulty.
            stageObj.GetComponent<Text>("Name/Text").text = Localization.GetString(exploreData.name);
            stageObj.GetComponent<Text>("ConfirmBtn/Text").text = Localization.GetString("034000011");

            // Returning the previous entries first keeps repeated In calls from piling up entries.
            MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(DIFFICULTY_STAGE_OBJECT_TAG, m_DifficultyObjList);
            foreach(string key in exploreData.difficulty_type.data_Dict.Keys)
            {
                Master_Data_Seldom.Explore_Data.Difficulty_Type difficulty_data = exploreData.difficulty_type.GetData(key);
                // The local stageObj hides the field, so this.stageObj is needed to pass the field
                // itself.
                GameObject stageObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(DIFFICULTY_STAGE_OBJECT_TAG, this.stageObj, this.m_DifficultyObjList);
                stageObj.GetComponent<Text>("Power/Text").text = Localization.GetString("010000062") + difficulty_data.power_limit;
                stageObj.GetComponent<Text>("Name/Text").text = Localization.GetString(exploreData.name);
                // Each difficulty key must be one of "1" to "4" as added by CalculateData, or the
                // dictionary indexer throws KeyNotFoundException.
                stageObj.GetComponent<Text>("Difficulty_Text").text = difficultyDisplayStrDic[key];
                stageObj.GetComponent<Text>("Difficulty_Text").color = difficultyDisplayStrColorDic[key];
                MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(difficulty_data.place_img, stageObj.GetComponent<RawImage>("Frame_Image/CenterMask/StageBg_RawImage"), false, null);
                // The key is stored as the object name; OnClickFunction reads it back as the
                // selected difficulty.
                stageObj.name = key;
                EventListener.Get(stageObj).onClick = this.OnClickFunction;
                stageObj.SetActive(true);
            }
        }

        #endregion

		#region UI BUTTON EVENT

		private void RegisterBtnsEvent()
		{
            EventListener.Get(helpBtnObj).onClick = OnClickFunction;
		}

        public void OnClickFunction(GameObject clickedObj)
        {
            // Any clicked object other than the help button is treated as a difficulty entry.
            if (clickedObj == helpBtnObj)
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, new object[] {"041000098"});
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
            }
			else
			{
				MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
				string selected_Difficulty = clickedObj.name;

				int nowTeamTotalPower = this.GetNowTeamPower();
				int difficultyNeedPower = exploreData.difficulty_type.GetData(selected_Difficulty).power_limit;

				string[] exploreCharIdArray = GetExploreCharIdArray();

                // The checks run in order, so an empty party gets its own toast before power is
                // compared. For example, a party power of 2000 against a power_limit of 2000
                // passes because the test is >=, while 1999 shows the other toast.
                if (exploreCharIdArray.Length < 1)
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("034000047"), 1);
                }
                else if (nowTeamTotalPower >= difficultyNeedPower)
				{
					// The popup receives the area key, the difficulty key and the party ids, in
					// that order.
					MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.SelectExploreTime, new object[] { this.fieldAreaKey, selected_Difficulty, exploreCharIdArray });
					MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.SelectExploreTime);
				}
				else
				{
					MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("034000033"), 1);
				}
            }
        }

        #endregion

        #region Function

        /// <summary>
        /// 取得隊伍中的角色ID陣列
        /// </summary>
        private string[] GetExploreCharIdArray()
        {
            // Reads the party from the SPStage bottom panel, so that panel must exist. Zero ids
            // are skipped: {101, 0, 205} gives ["101", "205"].
            int[] nowTeamCharIdList = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SPStage_Bottom>(ENUM.GamePanelType.SPStage, ENUM.PanelType.Bottom).GetNowParty();
            List<string> charIdList = new List<string>();
            for (int i = 0; i < nowTeamCharIdList.Length; i++)
            {
                if (nowTeamCharIdList[i] != 0)
                {
                    charIdList.Add(nowTeamCharIdList[i].ToString());
                }
            }
            return charIdList.ToArray();
        }
        /// <summary>
        /// 抓取這次調查角色的總戰力數值
        /// </summary>
        private int GetNowTeamPower()
        {
            int power = 0;
            string[] charIdList = GetExploreCharIdArray();
            for (int i = 0; i < charIdList.Length; i++)
            {
                // Each unit's power is cast to int before it is added, so any fraction is dropped
                // per unit: 1200.7 and 800 sum to 2000. Every id must exist in the player's unit
                // data.
                power += (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(charIdList[i]).power;
            }
            return power;
        }
        private void CalculateData()
        {
            this.player_explore_data = MonoBehaviourSingleton<GameAPI>.Instance.GetExplore_Get_Explore_List().explore_data.GetData(fieldAreaKey);

            this.exploreData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().explore_data.GetData(this.fieldAreaKey);
            // The level row is keyed by the area's map_lv as a string, so player_explore_data must
            // be fetched before this line.
            this.exploreLevelData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().explore_level_data.GetData(this.player_explore_data.map_lv.ToString());

            // Clearing before adding avoids the duplicate-key exception that Dictionary.Add would
            // throw when In runs again.
            this.difficultyDisplayStrDic.Clear();
            this.difficultyDisplayStrDic.Add(1.ToString(), Localization.GetString("026000006"));
            this.difficultyDisplayStrDic.Add(2.ToString(), Localization.GetString("026000007"));
            this.difficultyDisplayStrDic.Add(3.ToString(), Localization.GetString("026000008"));
            this.difficultyDisplayStrDic.Add(4.ToString(), Localization.GetString("034000031"));

            this.difficultyDisplayStrColorDic.Clear();
            this.difficultyDisplayStrColorDic.Add(1.ToString(), Utility.HexToColor("70f81eff"));
            this.difficultyDisplayStrColorDic.Add(2.ToString(), Utility.HexToColor("1cc9fbff"));
            this.difficultyDisplayStrColorDic.Add(3.ToString(), Utility.HexToColor("e82618ff"));
            this.difficultyDisplayStrColorDic.Add(4.ToString(), Utility.HexToColor("ffb21cff"));
        }

        private void SetBlessing()
        {
            this.blessingImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(exploreData.blessing_img);
            // Format arguments, in order: the map level, the localized area name and the level's
            // addition value.
            this.blessingText.text = string.Format(Localization.GetString("034000032"), this.player_explore_data.map_lv.ToString(), Localization.GetString(exploreData.name) , this.exploreLevelData.addition_value.ToString());
        }
		#endregion

	}
