/*
 * Shared constants and enums: bundle list file names, the entry types named in list lines, target
 * platforms and languages.
 */
namespace AlmeFen 
{
    using UnityEngine;

    public class Define {

        // 定数
        public const string ASSETBUNDLE_LIST_FILENAME = "AssetBundleList";
        /// <summary>
        /// This name includes its extension, unlike the list name; Initializer writes
        /// "AssetBundleList.txt" plus ext "gz" itself.
        /// </summary>
        public const string ASSETBUNDLE_ENV_FILENAME = "AssetBundleEnv.txt";
    
        /// <summary>
        /// Member names are what list lines contain, so renaming one makes lists using the old name
        /// fail to parse.
        /// </summary>
        public enum EntryType {
            None                = -1, 
            Asset               = 0,
            Raw                 = 1,
            Scene               = 2,

            AssetDirectory      = 3,
            RawDirectory        = 4,
            SceneDirectory      = 5,
            
            Push                = 6,
            Pop                 = 7,
            
            Pack                = 8,
            PackEnd             = 9,
        }
        
        public enum Platform {
            None                = -1,
            All                 = 0,
            Windows             = 1,
            OSX                 = 2,
            Android             = 3,
            iOS                 = 4,
            PSP2                = 5,
        }
        
        /// <summary>
        /// All is -1 here but 0 in Platform.
        /// </summary>
        public enum Language {
            All                 = -1,
            jp                  = 0,
            en                  = 1,
            zh                  = 2,
            fr                  = 3,
            it                  = 4,
            de                  = 5,
            es                  = 6,
            nl                  = 7,
            ko                  = 8,
            pt                  = 9,
            ru                  = 10,
        }
    }
}
