/*
 * Computes an equipment stat from master data for an item id, level, star level and quality level.
 * Each method reads the item's stat type. When that type matches the requested type, or no type is
 * requested, it looks up a field named after the stat type plus "_grow" on the item, rarity and
 * quality records. StatValue treats the quality value as a percent bonus on the summed base.
 * RateValue and MSStatValue add it flat with the same formula, and a type mismatch yields 0.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class EquipStatManager : ElneRo.MonoBehaviourSingleton<EquipStatManager>
{
    //装備上のステータスの成長量　
    //等級、強化　(rarity_data, quality_data)
    public float StatValue(string id, int level, int starLV, int qualityLV, ENUM.StatType type = ENUM.StatType.none)
    {
        APIClass.Master_Data_Seldom.Equip_Data data = DataManager.Instance.GetEquipData(id);
        APIClass.Master_Data_Seldom.Equip_Rarity_Data rarityData = DataManager.Instance.GetEquipRarityData(starLV);
        APIClass.Master_Data_Seldom.Equip_Quality_Data qualityData = DataManager.Instance.GetEquipQualityData(qualityLV);
        // The integer value of value_type is read as a StatType, and that enum name also picks the
        // "_grow" fields read below, so the master-data field names must match the enum names.
        var mdata_type = (ENUM.StatType)(int)data.value_type;
        if (mdata_type == type || type == ENUM.StatType.none)
        {
            string s_type = mdata_type.ToString();
            string add_s = "_grow";
            ObscuredFloat iniData; ObscuredFloat eqGData; ObscuredFloat qulGData; ObscuredFloat tempVal;
            iniData = data.default_value;
            eqGData = ElneRo.Utility.GetValue<ObscuredFloat>(data, s_type + add_s);
            qulGData = ElneRo.Utility.GetValue<ObscuredFloat>(rarityData, s_type + add_s);
            tempVal = ElneRo.Utility.GetValue<ObscuredFloat>(qualityData, s_type + add_s);
            // Base plus per-level growth counted from level 1, plus the rarity growth, then scaled
            // by the quality value as a percent: default 10, growth 2, level 5, rarity 3, quality
            // 20 gives (10 + 4*2 + 3) * 1.2 = 25.2.
            float val = (iniData + (float)(level - 1) * eqGData + qulGData) * (1 + tempVal*0.01f) ;
            return val;
        }

        return 0f;
    }

    /// <summary>
    /// Differs from StatValue only in adding the quality value instead of using it as a percentage;
    /// at level 1 the per-level growth adds nothing.
    /// </summary>
    public float RateValue(string id, int level, int starLV, int qualityLV, ENUM.StatType type = ENUM.StatType.none)
    {
        APIClass.Master_Data_Seldom.Equip_Data data = DataManager.Instance.GetEquipData(id);
        APIClass.Master_Data_Seldom.Equip_Rarity_Data rarityData = DataManager.Instance.GetEquipRarityData(starLV);
        APIClass.Master_Data_Seldom.Equip_Quality_Data qualityData = DataManager.Instance.GetEquipQualityData(qualityLV);
        var mdata_type = (ENUM.StatType)(int)data.value_type;
        if (mdata_type == type || type == ENUM.StatType.none)
        {
            string s_type = mdata_type.ToString();
            string add_s = "_grow";
            ObscuredFloat iniData; ObscuredFloat eqGData; ObscuredFloat qulGData; ObscuredFloat tempVal;
            iniData = data.default_value;
            eqGData = ElneRo.Utility.GetValue<ObscuredFloat>(data, s_type + add_s);
            qulGData = ElneRo.Utility.GetValue<ObscuredFloat>(rarityData, s_type + add_s);
            tempVal = ElneRo.Utility.GetValue<ObscuredFloat>(qualityData, s_type + add_s);
            // The same terms summed flat, quality included: with the numbers above, 10 + 8 + 3 +
            // 20 = 41.
            float val = iniData + (float)(level - 1) * eqGData + qulGData + tempVal;
            return val;
        }

        return 0f;
    }

    /// <summary>
    /// Computes exactly what RateValue computes, line for line.
    /// </summary>
    public float MSStatValue(string id, int level, int starLV, int qualityLV, ENUM.StatType type = ENUM.StatType.none)
    {
        APIClass.Master_Data_Seldom.Equip_Data data = DataManager.Instance.GetEquipData(id);
        APIClass.Master_Data_Seldom.Equip_Rarity_Data rarityData = DataManager.Instance.GetEquipRarityData(starLV);
        APIClass.Master_Data_Seldom.Equip_Quality_Data qualityData = DataManager.Instance.GetEquipQualityData(qualityLV);
        var mdata_type = (ENUM.StatType)(int)data.value_type;
        if (mdata_type == type || type == ENUM.StatType.none)
        {
            string s_type = mdata_type.ToString();
            string add_s = "_grow";
            ObscuredFloat iniData; ObscuredFloat eqGData; ObscuredFloat qulGData; ObscuredFloat tempVal;
            iniData = data.default_value;
            eqGData = ElneRo.Utility.GetValue<ObscuredFloat>(data, s_type + add_s);
            qulGData = ElneRo.Utility.GetValue<ObscuredFloat>(rarityData, s_type + add_s);
            tempVal = ElneRo.Utility.GetValue<ObscuredFloat>(qualityData, s_type + add_s);
            float val = iniData + (float)(level - 1) * eqGData + qulGData + tempVal;
            return val;
        }

        return 0f;
    }
}
