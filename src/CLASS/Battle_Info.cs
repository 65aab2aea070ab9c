/*
 * Plain serializable data holders for battle setup. A Character points to three Skill objects:
 * attack, skill_1 and skill_2. Each Skill carries one SkillEffect, and Effect pairs an id with an
 * EffectType. None of these types runs any logic beyond assigning fields in their constructors.
 */
using ENUM;
using UnityEngine;


namespace CLASS
{
	/// <summary>
	/// Because of this attribute, Unity serializes the public fields, so nested Skill objects are
	/// stored inline with the Character that holds them.
	/// </summary>
	[System.Serializable]
	public class Character
	{
		public string id;
		public AttackType attackType;
		public PreferedTargetType preferedType;
		public CharacterType type;
		public Skill attack;
		public Skill skill_1;
		public Skill skill_2;
		public int cast_Bar;
		public float max_HP;
		public float p_ATK;
		public float p_DEF;
		public float m_ATK;
		public float m_DEF;
		public float critical_Rate;
		public float critital_Def;
		public float special_CD;
		public float attack_Rate;
		public float hit_Rate;
		public float dodge_Rate;
		public float atk_Distance;
	}

	[System.Serializable]
	public class Skill
	{
		public string id;
		public string boneName;
		public SkillCondition condition;
		public SkillEffect sk_effect;
		public string[] projectile;
		public Projectile projectile_track;

		public string after_effect_1;
		public string after_effect_2;
		public float[] strike_ratio;

		/// <summary>
		/// Only id and boneName are set here. The condition, effect, projectile and strike data
		/// keep their defaults, which is null for every reference and array, until something
		/// assigns them.
		/// </summary>
		public Skill (string _id, string _boneName)
		{
			id = _id;
			boneName = _boneName;
		}
	}

	[System.Serializable]
	public class SkillEffect
	{
		public string id;
		public SkillType skill_type;
		public TargetFaction target_faction;
		public TargetType target_type;
		public SplashType splash_type;
		public int target_num;
		public string effect_resource;
		public float[] parameters;
	}

	[System.Serializable]
	public class Level
	{
	}

	[System.Serializable]
	public class Effect
	{
		public string id;
		public EffectType effectType;

		/// <summary>
		/// Both fields come straight from the arguments, and nothing validates them.
		/// </summary>
		public Effect (string _id, EffectType _effectType)
		{
			id = _id;
			effectType = _effectType;
		}
	}
}
