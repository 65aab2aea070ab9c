using System;
using System.Collections.Generic;
using UnityEngine;
using ElneRo;
using static ElneRo.ApiGenerator;
namespace APIClass
{
	/// <summary>
	/// Reply shape for the banner request; field names must match the server's JSON keys, so
	/// renaming any field here breaks deserialization.
	/// </summary>
	public class System_Get_Banner
	{
		// Param Class
		public Dict<Banner_Data> banner_data; // 公告資料
		public class Banner_Data : ApiTemplate
		{
			// Param Class
			public int type; // 公告類型
			public int index; // 顯示順序
			/// <summary>
			/// Only 0, 1 and 2 are defined; any other value has no documented placement.
			/// </summary>
			public int move; // 相對位置 0:置中 1:靠左 2:靠右
			public string url; // 公告URL
			public string language; // 語系
			/// <summary>
			/// Together with end_time, this bounds the window in which the banner is shown; both
			/// are server time values held as long.
			/// </summary>
			public long start_time; // 顯示開始時間
			public long end_time; // 顯示結束時間
		}
	}
	public class System_Get_Marquee
	{
		// Param Class
		public Dict<System_Marquee> system_marquee; // 系統跑馬燈
		public Dict<Player_Marquee> player_marquee; // 玩家跑馬燈
		public class System_Marquee : ApiTemplate
		{
			// Param Class
			public string str_id; // ID
			/// <summary>
			/// Declared int rather than long, unlike the banner times, so a server value beyond the
			/// int range would not fit here.
			/// </summary>
			public int end_at; // 顯示結束時間
			public int interval_sec; // 播放間隔時間
		}
		public class Player_Marquee : ApiTemplate
		{
			// Param Class
			public Nickname nickname; // 玩家暱稱
			/// <summary>
			/// This declares the same three fields as the Nickname classes under System_Corps_Query
			/// and System_Corps_Query_Member, but they are separate types and cannot be assigned to
			/// one another.
			/// </summary>
			public class Nickname : ApiResponseData
			{
				// Param Class
				public bool is_default; // 是否為預設名稱
				public string str; // 默認玩家名稱（包含字樣顯示）
				public string sn_id; // 自訂玩家名稱
			}
			public string str_id; // ID
			/// <summary>
			/// The keys are the dynamic string parameters for this marquee entry; a missing or
			/// empty dictionary means the entry has no parameters.
			/// </summary>
			public Dictionary<string, bool> param_list; // 動態字串參數
		}
	}
	public class System_Get_Setting
	{
		// Param Class
		public class Setting_Data: ApiResponseData
		{
			// Param Class
			public string language; // 語言
			/// <summary>
			/// Sent as an int flag rather than a bool: 0 means off and 1 means on.
			/// </summary>
			public int push_notification_on; // 接收推播開關 0:關 1:開
			public int updated_at; // 領獎時間(ServerTime)
		}
		public Setting_Data setting_data; // 系統設定紀錄
	}
	public class System_Corps_Query
	{
		// Param Class
		public Dict<CorpsList_Data> corps_query_data; // 公會列表
		public class CorpsList_Data : ApiTemplate
		{
			// Param Class
			public string corps_name; // 公會名稱
			public int persons; // 會員人數
			public int level_limit; // 等級限制
			public int corps_type; // 公會類型
			public string corps_icon; // 公會頭像
			public string corps_info; // 公會介紹
			public Nickname corpsmaster_nickname; // 會長資訊
			public int application_type; // 申請模式
		}
		public class Nickname : ApiResponseData
		{
			// Param Class
			public bool is_default; // 是否為預設名稱
			public string str; // 默認玩家名稱（包含字樣顯示）
			public string sn_id; // 自訂玩家名稱
		}
	}
	public class System_Corps_Query_Member
	{
		// Param Class
		public Dict<Corps_Member_Data> corps_member; // 公會成員
		public string corps_name; // 公會名稱
		public int persons; // 會員人數
		public int corps_type; // 公會類型
		public string corps_icon; // 公會頭像
		public string corps_info; // 公會介紹
		/// <summary>
		/// The member list sits in corps_member, while the guild's own summary fields sit beside it
		/// at the top level of this reply.
		/// </summary>
		public class Corps_Member_Data : ApiTemplate
		{
			// Param Class
			public int id; // user_id
			public int position; // 職稱
			public Nickname nickname; // 玩家暱稱
			public int level; // 等級
			public int vip_level; // VIP等級
			public int unit_id; // 幻化單位
			public int unit_lv; // 單位等級
			public int unit_quality_lv; // 單位進化等級
			public int unit_star_lv; // 單位星魂
			public int team_power; // 戰力
			public int last_login; // 最後登入時間
		}
		public class Nickname : ApiResponseData
		{
			// Param Class
			public bool is_default; // 是否為預設名稱
			public string str; // 默認玩家名稱（包含字樣顯示）
			public string sn_id; // 自訂玩家名稱
		}
	}
	public class System_Spot_List
	{
		// Param Class
		public class Spot_List : ApiResponseData
		{
			// Param Class
			public bool mission; // 任務
			public bool signin; // 簽到
			public bool shop; // 商店
			public bool shop_mystic; // 神秘商店
			public bool guardian; // 守護星球
			public bool practice; // 道場修行
			public bool soul; // 魂石抽取
			public bool dungeon_coin; // 幸運金幣(關底獎勵）
			public bool dungeon_exp; // 經驗大餐
			public bool dungeon_frag; // 碎片
			public bool arena; // 競技場
			public bool explore; // 開採
			public bool cave; // 神秘洞窟
			public bool gacha; // 抽卡
			public bool event_stage; // 活動關卡
			/// <summary>
			/// Event red dots are keyed by name, so events can be added without changing this
			/// class; the fixed bool fields cover only the permanent features.
			/// </summary>
			public Dictionary<String, bool> activity; // 活動
		}
		public Spot_List spot_list; // 紅點
	}
	public class System_Receive_Systemreward
	{
		// Param Class
		public class Reward_List : ApiResponseData
		{
			// Param Class
			public int reward_type; // 獎勵類型
			public string reward_id; // 獎勵Icon/獎勵Id
			public int quantity; // 數量
			public int reward_lv; // 星魂等級
		}
		/// <summary>
		/// A null or empty array is possible here, meaning no reward was granted.
		/// </summary>
		public Reward_List[] reward_list; // [{「reward_type」： int,「reward_id」：str,「quantity」：int,「reward_lv」：int}]
	}
	public class System_Receive_Collectreward
	{
		// Param Class
		public class Reward_List : ApiResponseData
		{
			// Param Class
			public int reward_type; // 獎勵類型
			public string reward_id; // 獎勵Icon/獎勵Id
			public int quantity; // 數量
			public int reward_lv; // 星魂等級
		}
		public Reward_List[] reward_list; // [{「reward_type」： int,「reward_id」：str,「quantity」：int,「reward_lv」：int}]
	}
	public class Trans_Data
	{
		// Param Class
		public Dict<Trans_Dict> trans_data;
		/// <summary>
		/// One translation entry holds one string field per supported locale; a locale without a
		/// field here cannot be read from this reply.
		/// </summary>
		public class Trans_Dict : ApiTemplate
		{
			// Param Class
			public string zh_TW;
			public string zh_CN;
			public string en_US;
			public string ja_JP;
			public string ko_KR;
		}
	}
}
