/*
 * Describes one entry of the bundle list: identity fields read from a list line, the downloaded
 * payload, and a State that each Is* property tests for one value. Loader uses onCompleted,
 * refcount, isDownloadOnly and index; when pack is set Loader queues that entry instead.
 */
namespace AlmeFen 
{
    using UnityEngine;

    public class Data {

        /// <summary>
        /// Multicast: Loader appends callbacks with +=, so they accumulate across adds.
        /// </summary>
        public System.Action<Data>  onCompleted = null;
        
        // 識別
        public Define.EntryType     type;       // 種別
        public string               file;       // ファイル
        public string               ext;        // 拡張子
        /// <summary>
        /// Joined to file without a separator, so it carries its own trailing slash: path
        /// "Assets/Tex/", file "a", ext "png" gives fullPath "Assets/Tex/a.png".
        /// </summary>
        public string               path;       // パス
        public string               category;   // カテゴリ
        public string               md5;        // ハッシュ値
        public string[]             tags        = null;

        // 実体
        public AssetBundle          asset       = null;
        public byte[]               bytes       = null;
        public Data                 pack        = null;

        // 状態
        public State                state       = State.Unknown;
        /// <summary>
        /// Raised once for each non-download-only Loader add.
        /// </summary>
        public int                  refcount    = 0;
        public int                  size        = 0;
        public bool                 isDownloadOnly  = false;
        public bool                 isStreaming     = false;
        
        // Loader
        public int                  index       = -1;

        /// <summary>
        /// NotExists is what IsNeedDownload tests; Initializer sets it to force a fresh download.
        /// </summary>
        public enum State {
            Unknown     = -1,
            NotExists   = 0,
            Downloading = 1,
            Exists      = 2,
            Loading     = 3,
            Loaded      = 4,
        }
        
        public virtual string fullPath {
            get {
                return path + file + "." + ext;
            }
        }
        public virtual string fileName {
            get {
                return file + "." + ext;
            }
        }
        public virtual bool IsUnknown {
            get {
                return state == State.Unknown;
            }
        }
        public virtual bool IsNeedDownload {
            get {
                return state == State.NotExists;
            }
        }
        public virtual bool IsDownloading {
            get {
                return state == State.Downloading;
            }
        }
        public virtual bool IsExists {
            get {
                return state == State.Exists;
            }
        }
        public virtual bool IsLoading {
            get {
                return state == State.Loading;
            }
        }
        public virtual bool IsLoaded {
            get {
                return state == State.Loaded;
            }
        }
        /// <summary>
        /// Raw and the directory, push/pop and pack types are not assets.
        /// </summary>
        public virtual bool IsAsset {
            get {
                return type == Define.EntryType.Asset || type == Define.EntryType.Scene;
            }
        }

        /// <summary>
        /// Enum.Parse matches names case-sensitively and throws ArgumentException for unknown text,
        /// so one bad type field ends the parsing of a list.
        /// </summary>
        public virtual void SetType(string str) {
            type = (Define.EntryType)System.Enum.Parse(typeof(Define.EntryType), str);
        }
    }
}
