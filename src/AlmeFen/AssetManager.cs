/*
 * Keeps one AssetProxy.Info per requested path in a static bank and attaches AssetProxy components
 * to that entry as a doubly linked chain whose head is Info.proxy. Load links a proxy in and
 * starts a Loader download whenever the entry is idle. When the download ends, LoadComplete
 * fetches the object through Manager.Load, stores it and walks the chain so each waiting proxy's
 * onLoaded runs. LoadError and Purge reset an entry to None so the next Load downloads again.
 * Insert, Remove and OnDestroy keep the chain head in Info.proxy in step.
 */
namespace AlmeFen 
{
    using UnityEngine;
    using System.Collections.Generic;

    public class AssetManager
    {
        /// <summary>
        /// Entries are added per distinct path and never removed here; LoadError and Purge only
        /// reset their fields.
        /// </summary>
        protected static Dictionary<string, AssetProxy.Info> bank = new Dictionary<string, AssetProxy.Info>();
        
        /// <summary>
        /// 全ロード完了時
        /// </summary>
        public static System.Action onFinished = null;
        
        /// <summary>
        /// エラー発生時
        /// </summary>
        public static System.Action<string, System.Exception> onError = null;
        
        /// <summary>
        /// 警告発生時
        /// </summary>
        public static System.Action<string, System.Exception> onWarning = null;

        /// <summary>
        /// アセットの破棄ポリシー
        /// </summary>
        public static System.Func<bool> purgePolicy = null;
        
        /// <summary>
        /// Returns null when the object is already loaded and onLoaded has run synchronously,
        /// otherwise returns the proxy, which is notified later through Complete.
        /// </summary>
        public static AssetProxy Load(string path, AssetProxy proxy, bool retry = true) {
        
            AssetProxy.Info result = null;
            
            if (!bank.TryGetValue(path, out result)) {
                result = new AssetProxy.Info();

                bank.Add(path, result);
            }
            
            // Insert puts the proxy at the head of the chain, so result.proxy below is this proxy.
            proxy.Insert(result);
            
            // Called even when the object is present; LoadAsync returns at once unless the state
            // is None.
            LoadAsync(result, path, retry);
            
            // Only the head proxy is notified here; proxies linked earlier were notified when the
            // load first completed.
            if (result.obj != null) {
                if (result.proxy.onLoaded != null) {
                    result.proxy.onLoaded(result.obj, result.proxy);
                }
                
                return null;
            }
            
            // The policy is consulted only when the asset is not yet loaded; a non-forced Purge
            // spares every entry that still has a proxy.
            if (purgePolicy != null && purgePolicy()) {
                Purge();
            }
            
            return proxy;
        }
        
        /// <summary>
        /// Only fields of each Info change, not the dictionary, so enumerating bank while purging
        /// stays valid.
        /// </summary>
        public static void Purge(bool force = false) {
            foreach (var kv in bank) {
                Purge(kv, force);
            }
        }
        
        /// <summary>
        /// Unity's Object test is false for null or destroyed objects, so nothing is stored or
        /// unloaded then. Manager.Unload(path, false) runs after the object is copied into the
        /// entry, whether or not the bank has that path.
        /// </summary>
        static protected void LoadComplete(string path) {
        
            Object obj = Manager.Load(path);
            
            if (obj) {
                AssetProxy.Info result = null;
                
                if (bank.TryGetValue(path, out result)) {
                    result.obj = obj;
                    
                    if (result.proxy != null) {
                        result.proxy.Complete(obj);
                    }
                }

                Manager.Unload(path, false);
            }
        }
        
        /// <summary>
        /// Back to None so a later Load can start a new download; linked proxies stay attached and
        /// receive nothing.
        /// </summary>
        static protected void LoadError(string path) {
        
            AssetProxy.Info result = null;
            
            if (bank.TryGetValue(path, out result)) {
                result.state = AssetProxy.Info.State.None;
            }
        }

        static protected void LoadAsync(AssetProxy.Info info, 
                                             string path,
                                             bool retry)
        {
            // Stops a second download for a path whose download is Running or already finished.
            if (info.state != AssetProxy.Info.State.None) {
                return;
            }
            
            // The closure captures the path so the result maps back to the bank entry.
            System.Action<Data> onCompleted =
                (_data) => {
                    if (_data.IsLoaded) {
                        LoadComplete(path);
                    } else {
                        LoadError(path);
                    }
                };

            Loader.Add(Manager.GetData(path), onCompleted);
            // Passes AssetManager's static handlers; Loader adds them with += until it clears them
            // at the end of a run.
            Loader.Run(AssetManager.onFinished, AssetManager.onError, AssetManager.onWarning, retry);
            
            info.state = AssetProxy.Info.State.Running;
        }
        
        /// <summary>
        /// Without force, an entry is purged only when its chain is empty; the state reset makes
        /// the next Load download again.
        /// </summary>
        static protected void Purge(KeyValuePair<string, AssetProxy.Info> kv, bool force = false)
        {
            if (kv.Value.obj != null) {
                if (force || kv.Value.proxy == null) {
                    Object.Destroy(kv.Value.obj);
                    
                    kv.Value.obj = null;
                    kv.Value.state = AssetProxy.Info.State.None;
                    
                    Manager.Unload(kv.Key, false);
                }
            }
        }
    }
    
    /// <summary>
    /// As a MonoBehaviour, destroying the component triggers OnDestroy, which unlinks it from its
    /// chain.
    /// </summary>
    public class AssetProxy : MonoBehaviour
    {
        public class Info
        {
            public Object       obj     = null;
            public AssetProxy   proxy   = null;
            
            public enum State
            {
                None,
                Running,
            }
            
            public State state = State.None;
        }

        /// <summary>
        /// _info is set only while this proxy is the chain head or was inserted; prev and next link
        /// proxies waiting on the same path.
        /// </summary>
        protected Info                  _info       = null;
        protected AssetProxy            prev        = null;
        protected AssetProxy            next        = null;

        public Info info {
            get { return _info; }
            protected set { _info = value; }
        }

        public System.Action<Object, AssetProxy> onLoaded {
            get; set;
        }

        private void OnDestroy()
        {
            Remove();
        }

        /// <summary>
        /// Recurses down next, so the head and every proxy after it get the same object; recursion
        /// depth equals the chain length.
        /// </summary>
        public void Complete(Object obj)
        {
            if (obj != null && onLoaded != null) {
                onLoaded(obj, this);
            }
            
            if (next != null) {
                next.Complete(obj);
            }
        }

        /// <summary>
        /// Remove first so a reused proxy is never in two chains. Example: chain A, insert B gives
        /// B.next = A, A.prev = B, root.proxy = B.
        /// </summary>
        public void Insert(Info root)
        {
            Remove();
            
            if (root.proxy != null) {
                next = root.proxy;
                
                if (next != null) {
                    next.prev = this;
                }
            }
            
            root.proxy = this;
            info = root;
        }
        
        /// <summary>
        /// With no prev this proxy is the head, so the head moves to next. A proxy removed from the
        /// middle keeps its info reference.
        /// </summary>
        protected void Remove()
        {
            if (prev != null) {
                prev.next = next;
            } else
            if (info != null) {
                info.proxy = next;
                info = null;
            }
            
            if (next != null) {
                next.prev = prev;
            }
            
            prev = null;
            next = null;
        }
    }
}
