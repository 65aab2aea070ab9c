namespace AlmeFen 
{
    using UnityEngine;
    using System.Collections.Generic;

    /// <summary>
    /// Settings, index and local cache of the library. The index is filled by Initializer from the
    /// host's asset list; each downloaded file is kept under AssetPath at its full path, so a later
    /// run finds it without downloading again.
    /// </summary>
    public class Manager {

        /// <summary>
        /// One index: every entry in list order, and lookups by full path, directory, category and
        /// tag.
        /// </summary>
        public class Pack {
            public List<Data>                       dataList        = new List<Data>();
            public Dictionary<string, Data>         dataDic         = new Dictionary<string, Data>();
            public Dictionary<string, List<Data>>   directoryDic    = new Dictionary<string, List<Data>>();
            public Dictionary<string, List<Data>>   categoryDic     = new Dictionary<string, List<Data>>();
            public Dictionary<string, List<Data>>   tagDic          = new Dictionary<string, List<Data>>();
        }

        // 設定
        /// <summary>
        /// Base address of the files; an entry is fetched from hostUrl + its full path.
        /// </summary>
        public static string                        hostUrl         = null;
        /// <summary>
        /// The version the first line of the asset list must carry.
        /// </summary>
        public static string                        dataVersion     = null;
        public static Define.Language               language        = Define.Language.jp;

        /// <summary>
        /// Raised when the manager itself fails: writing or removing the cache, or a loaded bundle
        /// without the asset asked for.
        /// </summary>
        public static System.Action<string, System.Exception>
                                                    onError         = null;

        // インデックス
        public static Pack                          packData        = new Pack();
        public static Dictionary<string, Pack>      packDictionary  = new Dictionary<string, Pack>();

        /// <summary>
        /// The cache folder, ending with a slash.
        /// </summary>
        public static string AssetPath {
            get {
                return Application.persistentDataPath + "/AlmeFen/";
            }
        }

        /// <summary>
        /// The entry with this full path, from the main index first and then from the packs; null
        /// when the list has none.
        /// </summary>
        public static Data GetData(string path) {
            if (string.IsNullOrEmpty(path)) {
                return null;
            }

            Data data = null;

            if (packData.dataDic.TryGetValue(path, out data)) {
                return data;
            }

            foreach (var pack in packDictionary.Values) {
                if (pack.dataDic.TryGetValue(path, out data)) {
                    return data;
                }
            }

            return null;
        }

        /// <summary>
        /// Every entry whose path is dir (written with its closing slash, as in the list).
        /// </summary>
        public static List<Data> GetDirectoryData(string dir) {
            var result = new List<Data>();
            List<Data> list = null;

            if (packData.directoryDic.TryGetValue(dir, out list)) {
                result.AddRange(list);
            }

            foreach (var pack in packDictionary.Values) {
                if (pack.directoryDic.TryGetValue(dir, out list)) {
                    result.AddRange(list);
                }
            }

            return result;
        }

        /// <summary>
        /// Whether the entry's file is in the cache (for a packed entry, its pack's file). When the
        /// list gives an md5, the cached file must match it.
        /// </summary>
        public static bool Exists(Data data) {
            if (data == null) {
                return false;
            }
            if (data.pack != null) {
                return Exists(data.pack);
            }
            if (data.IsLoaded) {
                return true;
            }

            string file = AssetPath + data.fullPath;

            if (!System.IO.File.Exists(file)) {
                return false;
            }
            if (string.IsNullOrEmpty(data.md5)) {
                return true;
            }

            try {
                return string.Compare(Md5(System.IO.File.ReadAllBytes(file)), data.md5, System.StringComparison.OrdinalIgnoreCase) == 0;
            } catch (System.Exception) {
                return false;
            }
        }

        public static Object Load(string path) {
            return Load(GetData(path));
        }

        /// <summary>
        /// The asset of a loaded entry, taken from its bundle (or its pack's bundle) by full path.
        /// Without a type the file extension decides it. Null while the entry is not loaded.
        /// </summary>
        public static Object Load(Data data, System.Type type = null) {
            if (data == null) {
                return null;
            }

            var holder = data.pack != null ? data.pack : data;

            if (holder.asset == null) {
                return null;
            }

            Object obj = type == null
                ? holder.asset.LoadAsset(data.fullPath)
                : holder.asset.LoadAsset(data.fullPath, type);

            if (obj == null) {
                RaiseError(data.fullPath, new Exception("no such asset in " + holder.fullPath, Exception.Code.Unknown));
            }

            return obj;
        }

        public static void Unload(string path, bool force = false) {
            Unload(GetData(path), force);
        }

        /// <summary>
        /// Drops one reference. The bundle is released when none is left, or at once with force;
        /// force also destroys the assets taken from it. The file stays in the cache.
        /// </summary>
        public static void Unload(Data data, bool force = false) {
            if (data == null) {
                return;
            }
            if (data.pack != null) {
                Unload(data.pack, force);
                return;
            }

            if (data.refcount > 0) {
                data.refcount --;
            }
            if (data.refcount > 0 && !force) {
                return;
            }

            data.refcount = 0;

            if (data.asset != null) {
                data.asset.Unload(force);
                data.asset = null;
            }
            data.bytes = null;

            if (data.IsLoaded) {
                data.state = Data.State.Exists;
            }
        }

        public static void UnloadDirectory(string dir, bool force = false) {
            var list = GetDirectoryData(dir);

            for (int i = 0; i < list.Count; ++i) {
                Unload(list[i], force);
            }
        }

        /// <summary>
        /// Writes a downloaded file into the cache. The error is returned, not thrown, so a failed
        /// write only costs a download next time.
        /// </summary>
        public static Exception Save(Data data, byte[] bytes) {
            string file = AssetPath + data.fullPath;

            try {
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
                System.IO.File.WriteAllBytes(file, bytes);
            } catch (System.Exception e) {
                var exception = new Exception(file + ": " + e.Message, Exception.Code.FileIO);
                RaiseError(file, exception);
                return exception;
            }

            return null;
        }

        /// <summary>
        /// Deletes the whole cache. Entries not in memory are marked unknown, so the next request
        /// checks again and downloads.
        /// </summary>
        public static void RemoveCaches() {
            try {
                if (System.IO.Directory.Exists(AssetPath)) {
                    System.IO.Directory.Delete(AssetPath, true);
                }
            } catch (System.Exception e) {
                RaiseError(AssetPath, new Exception(AssetPath + ": " + e.Message, Exception.Code.FileIO));
            }

            Forget(packData);
            foreach (var pack in packDictionary.Values) {
                Forget(pack);
            }
        }

        /// <summary>
        /// Lowercase hex MD5, the form the list's md5 column uses.
        /// </summary>
        public static string Md5(byte[] bytes) {
            var hash = System.Security.Cryptography.MD5.HashData(bytes);
            return System.Convert.ToHexString(hash).ToLowerInvariant();
        }

        protected static void Forget(Pack pack) {
            for (int i = 0; i < pack.dataList.Count; ++i) {
                var data = pack.dataList[i];
                if (!data.IsLoaded && !data.IsLoading && !data.IsDownloading) {
                    data.state = Data.State.Unknown;
                }
            }
        }

        protected static void RaiseError(string path, System.Exception e) {
            Debug.LogWarning("[AlmeFen] " + e.Message);

            if (onError != null) {
                onError(path, e);
            }
        }
    }
}
