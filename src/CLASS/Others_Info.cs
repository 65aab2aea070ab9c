/*
 * Small data holders for a unit's level, quality and star, and for a reward or item entry.
 * GamePanelInfo groups GamePanel objects by their own type field and forwards SetInfo calls to the
 * panel registered under the given PanelType.
 */
using ENUM;
using ElneRo;
using UnityEngine;
using System.Collections.Generic;


namespace CLASS
{
	public class characterInfo
	{
		public string unit_id;
		public int unit_level;
		public int unit_quality;
		public int unit_star;

		public characterInfo (string m_id, int m_level, int m_quality, int m_star)
		{
			unit_id = m_id;
			unit_level = m_level;
			unit_quality = m_quality;
			unit_star = m_star;
		}
	}

	public class ItemInfo
	{
		public string id;
		public ItemOneSlotType type;
		public int count;
		public int lv;

		/// <summary>
		/// When lv is omitted it defaults to 0.
		/// </summary>
		public ItemInfo (string m_id, ItemOneSlotType m_type, int m_count, int m_lv = 0)
		{
			id = m_id;
			type = m_type;
			count = m_count;
			lv = m_lv;
		}

		/// <summary>
		/// StageInfo and MissionInfo build items through this constructor and then set the fields
		/// one by one.
		/// </summary>
		public ItemInfo ()
		{

		}
	}

	public class RankingInfo
	{

	}

	public class GamePanelInfo
	{
		public GamePanelType type;
		public Dictionary<PanelType, GamePanel> panels;
		
		/// <summary>
		/// With no panels passed, the dictionary is empty and any later SetInfo call will throw.
		/// </summary>
		public GamePanelInfo (GamePanelType _type, params GamePanel[] _panels)
		{
			type = _type;
			panels = new Dictionary<PanelType, GamePanel> ();
			
			for (int i = 0; i < _panels.Length; i++)
			{
				// Dictionary.Add throws ArgumentException if two panels share the same type.
				panels.Add (_panels [i].type, _panels [i]);
			}
		}

		public void SetInfo (PanelType type, params object[] data)
		{
			// The indexer throws KeyNotFoundException when no panel was registered under this
			// type.
			panels [type].SetInfo (data);
		}
	}
}
