/*
 * Singleton MonoBehaviour that queues Data entries and spreads them over five LoadRoutine
 * components on its GameObject. Add appends to dataList; Run hands the entries from dataIndex
 * onward to their requested routine or, for a negative index, to the least-busy one, then starts
 * every routine's coroutine. Routines report through _OnSuccess, which saves bytes via
 * Manager.Save, _OnFailed, which aborts all routines and reports, and _OnFinished. When all
 * routines are idle the queue and handlers are cleared before the finished handler runs. Static
 * accessors return neutral values when no instance exists.
 */
namespace AlmeFen 
{
    using UnityEngine;
    using System.Collections.Generic;

    public class Loader : MonoBehaviour {

        protected enum State {
            None,
            Running,
        }

        /// <summary>
        /// Entries before this index were already handed out, so a Run after more Adds distributes
        /// only the new ones.
        /// </summary>
        protected int                       dataIndex   = 0;        // どこからデータを追加するか
        protected State                     state       = State.None;
        protected bool                      abort       = false;
        
        protected System.Action             onFinished  = null;
        protected System.Action<string, System.Exception>           
                                            onError     = null;
        protected System.Action<string, System.Exception>
                                            onWarning   = null;
        
        /// <summary>
        /// An explicit Data.index of 5 or more is reset to 0 in _Run.
        /// </summary>
        protected LoadRoutine[]             routine     = new LoadRoutine[5];
        protected List<Data>                dataList    = new List<Data>();
        
        protected static Loader             instance    = null;
        
        public static float Progress {
            get {
                if (instance == null) {
                    return 0.0f;
                }
                
                return instance._Progress;
            }
        }
        /// <summary>
        /// Sum of routine progress over the number of queued entries, e.g. totals of 2.0 over 4
        /// entries gives 0.5; an empty queue reads as done.
        /// </summary>
        protected float _Progress {
            get {
                if (dataList.Count <= 0) {
                    return 1.0f;
                }
                
                float progress = 0;
                
                for (int i = 0; i < routine.Length; ++i) {
                    progress += routine[i].TotalProgress;
                }
                
                return progress / dataList.Count;
            }
        }

        public static int DataMax {
            get {
                if (instance == null) {
                    return 0;
                }
                
                return instance._DataMax;
            }
        }
        protected int _DataMax {
            get {
                return dataList.Count;
            }
        }

        public static int LoadedNum {
            get {
                if (instance == null) {
                    return 0;
                }
                
                return instance._LoadedNum;
            }
        }
        protected int _LoadedNum {
            get {
                int loadedNum = 0;
                for (int i = 0; i < routine.Length; ++i) {
                    loadedNum += routine[i].LoadedCounter;
                }
                return loadedNum;
            }
        }

        public static bool IsDone {
            get {
                if (instance == null) {
                    return true;
                }
                
                return instance._IsDone;
            }
        }
        protected bool _IsDone {
            get {
                for (int i = 0; i < routine.Length; ++i) {
                    if (routine[i].IsBusy) {
                        return false;
                    }
                }
                
                return true;
            }
        }

        /// <summary>
        /// A second Loader removes only its own component. Handlers are hooked once here, so each
        /// routine reports to this instance.
        /// </summary>
        protected virtual void Awake() {
            if (instance != null) {
                Destroy(this);
                return;
            }

            instance = this;

            for (int i = 0; i < routine.Length; ++i) {
                routine[i] = gameObject.AddComponent<LoadRoutine>();

                routine[i].onFinished   += _OnFinished;
                routine[i].onSuccess    += _OnSuccess;
                routine[i].onFailed     += _OnFailed;
            }
        }

        /// <summary>
        /// Entries are dropped without notice when no Loader exists yet.
        /// </summary>
        public static void Add(Data data, System.Action<Data> dlgt = null, bool download_only = false, int idx = -1) {
            if (instance == null) {
                return;
            }

            instance._Add(data, dlgt, download_only, idx);
        }
        public static void Add(Data[] data, System.Action<Data> dlgt = null, bool download_only = false, int idx = -1) {
            if (data == null) {
                return;
            }

            for (int i = 0; i < data.Length; ++i) {
                Add(data[i], dlgt, download_only, idx);
            }
        }
        public static void Add(List<Data> data, System.Action<Data> dlgt = null, bool download_only = false, int idx = -1) {
            if (data == null) {
                return;
            }
            
            for (int i = 0; i < data.Count; ++i) {
                Add(data[i], dlgt, download_only, idx);
            }
        }
        
        public static void Run(System.Action finished = null,
                               System.Action<string, System.Exception> error = null,
                               System.Action<string, System.Exception> warning = null,
                               bool retry = true)
        {
            if (instance == null) {
                return;
            }

            instance._Run(finished, error, warning, retry);
        }
        
        public static void Abort() {
            if (instance == null) {
                return;
            }

            instance._Abort();
        }

        // 終了を待たずに次のロードを即りたい場合
        protected void _Add(Data data, System.Action<Data> dlgt = null, bool download_only = false, int idx = -1) {
            if (data.pack != null) {
                Add(data.pack, dlgt, download_only, idx);
                return;
            }
            
            if (download_only) {
                data.onCompleted += dlgt;
                data.isDownloadOnly = download_only;
                
                data.index = idx;
            
                dataList.Add(data);
            } else
            {
                if (dataList.Contains(data)) {
                    data.refcount ++;
                    
                    data.onCompleted += dlgt;
                    data.isDownloadOnly = download_only;
                } else {
                    data.refcount ++;
                    
                    data.onCompleted += dlgt;
                    data.isDownloadOnly = download_only;
                    
                    data.index = idx;
                    
                    dataList.Add(data);
                }
            }
        }

        protected void _Run(System.Action finished,
                            System.Action<string, System.Exception> error,
                            System.Action<string, System.Exception> warning,
                            bool retry)
        {
            // With an empty queue no handler is registered, so finished is never called.
            if (dataList.Count <= 0) {
                return;
            }
                                
            state       = State.Running;
            
            // += lets several callers' handlers gather until _Clear.
            onFinished  += finished;
            onError     += error;
            onWarning   += warning;
            
            // First pass: entries with a fixed routine index.
            for (int i = dataIndex; i < dataList.Count; ++i) {
                var data = dataList[i];
                
                // 指定されたインデックスが範囲外だったらとりあえず0にしとく
                if (data.index >= routine.Length) {
                    data.index = 0;
                }
                
                // マイナスは動的にダウンローダに追加される
                if (data.index < 0) {
                    continue;
                }

                routine[data.index].Add(data);
            }

            // Second pass: entries with a negative index go to the routine with the smallest Duty.
            // A null result leaves the remaining entries unassigned by this pass, yet dataIndex
            // still moves past them.
            for (int i = dataIndex; i < dataList.Count; ++i) {
                var data = dataList[i];

                // マイナスのみ旨味がある
                if (data.index >= 0) {
                    continue;
                }
                
                var r = _GetFreeRoutine();
                
                // みんな忙しいので諦める
                if (r == null) {
                    break;
                }
                
                r.Add(data);
            }
        
            // Multiplex setting.
            for (int i = 0; i < routine.Length; ++i) {
                // Every routine's coroutine is started on each Run, idle ones included.
                StartCoroutine( routine[i].Run(retry) );
            }

            dataIndex = dataList.Count;
        }
        
        /// <summary>
        /// Called per routine; acts only when all routines are idle. After an abort every queued
        /// entry is unloaded first.
        /// </summary>
        protected void _OnFinished(LoadRoutine rtn) {
            if (IsDone) {
                if (abort) {
                    for (int i = 0; i < dataList.Count; ++i) {
                        Manager.Unload(dataList[i], false);
                    }
                }
                
                var finished = onFinished;
                
                _Clear();
                
                // デリゲートを空にする前に呼んであげないとダメ
                // onCompletedで再度ローダを追加したと後に、_Clearが呼ばれて再度追加したデリゲートが空になるため
                if (finished != null) {
                    finished();
                    finished = null;
                }

            }
        }

        /// <summary>
        /// A failed save is only a warning, reported with the path Manager.AssetPath plus fullPath.
        /// </summary>
        protected void _OnSuccess(Data data, byte[] bytes, bool write) {
            if (bytes != null && write) {
                var ex = Manager.Save(data, bytes);
                if (ex != null) {
                    string path = Manager.AssetPath + data.fullPath;
                    
                    if (onWarning != null) {
                        onWarning(path, ex);
                    }
                }
            }
        }
        
        /// <summary>
        /// Aborting first stops the other routines; when they end, _OnFinished sees abort set and
        /// unloads the queue.
        /// </summary>
        protected void _OnFailed(string path, System.Exception exception) {
            _Abort();

            if (onError != null) {
                onError(path, exception);
            }
        }

        /// <summary>
        /// Strict less-than keeps the first routine with the lowest Duty: duties 2, 0, 0, 3, 1 pick
        /// index 1. The result is null only if every Duty is int.MaxValue.
        /// </summary>
        protected LoadRoutine _GetFreeRoutine() {
            LoadRoutine R = null;
            int ASSIGN_DUTY_INIT = int.MaxValue;
            for (int i = 0; i < routine.Length; ++i) {
                if (ASSIGN_DUTY_INIT <= routine[i].Duty) {
                    continue;
                }

                ASSIGN_DUTY_INIT = routine[i].Duty;
                R = routine[i];
            }
            return R;
        }

        /// <summary>
        /// Also drops the handlers, so the next run must pass its own to Run.
        /// </summary>
        protected void _Clear() {
            for (int i = 0; i < routine.Length; ++i) {
                routine[i].Clear();
            }
            
            dataList.Clear();
            dataIndex   = 0;
            
            state       = State.None;
            
            abort       = false;
            
            onFinished  = null;
            onError     = null;
            onWarning   = null;
        }

        protected void _Abort() {
            abort = true;
            
            for (int i = 0; i < routine.Length; ++i) {
                routine[i].Abort();
            }
        }
    }
}
