using System;
using UnityEngine;

namespace ElneRo
{
    /// <summary>
    /// Text lookup in the translation table (trans_data): a key such as "016000012" gives the text
    /// of the player's language. A key that is not in the table, or any text before the table is
    /// loaded, comes back as it is, so raw text passes through unchanged.
    /// </summary>
    public static class Localization
    {
        /// <summary>
        /// The text of key in the current language, formatted with args when there are any.
        /// </summary>
        public static string GetString(this string key, params object[] args)
        {
            string text = Lookup(key);
            if (args == null || args.Length == 0 || text == null)
            {
                return text;
            }
            try
            {
                return string.Format(text, args);
            }
            catch (FormatException)
            {
                return text;
            }
        }

        public static string ToLocalizationString(this string key)
        {
            return GetString(key);
        }

        private static string Lookup(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return key;
            }
            APIClass.Trans_Data trans = MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data();
            if (trans == null || trans.trans_data == null || trans.trans_data.data_Dict == null)
            {
                return key;
            }
            object entry;
            if (!trans.trans_data.data_Dict.TryGetValue(key, out entry))
            {
                return key;
            }
            APIClass.Trans_Data.Trans_Dict dict = entry as APIClass.Trans_Data.Trans_Dict;
            if (dict == null)
            {
                return key;
            }
            string text = InLanguage(dict, MonoBehaviourSingleton<GameManager>.Instance.Language);
            return text ?? key;
        }

        /// <summary>
        /// Language codes are stored as "zh-TW"; the table's fields are named zh_TW. An unknown
        /// language reads zh_TW.
        /// </summary>
        private static string InLanguage(APIClass.Trans_Data.Trans_Dict dict, string language)
        {
            switch ((language ?? string.Empty).Replace('-', '_'))
            {
                case "zh_CN": return dict.zh_CN;
                case "en_US": return dict.en_US;
                case "ja_JP": return dict.ja_JP;
                case "ko_KR": return dict.ko_KR;
                default: return dict.zh_TW;
            }
        }
    }
}
