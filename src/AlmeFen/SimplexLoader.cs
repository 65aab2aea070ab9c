/*
 * Queues Data items on a LoadRoutine component and runs them as one coroutine, passing results on
 * to the caller's callbacks. Add calls must come before Run, because both Add and Run are ignored
 * while a run is busy. Successful payloads are written to disk through Manager, and a failed write
 * becomes a warning. The first load failure aborts the routine and reports an error. Finishing
 * clears the queue and unlocks Add and Run for the next batch.
 */
using System.Collections.Generic;

using UnityEngine;

using System;

namespace AlmeFen
{
    /// <summary>
    /// compatible Simplex
    /// </summary>
    public class SimplexLoader : MonoBehaviour
    {
        /// <summary>
        /// Created in Awake on the same GameObject and destroyed in OnDestroy, so Add and Run need
        /// Awake to have run first.
        /// </summary>
        protected LoadRoutine routine;

        /// <summary>
        /// Set in Run and cleared only in OnFinished; while true it blocks both Add and Run.
        /// </summary>
        protected bool isBusy;

        protected Action<SimplexLoader> onFinished;

        protected Action<string, Exception> onError;

        protected Action<string, Exception> onWarning;

        public void Add(Data data, Action<Data> dlgt = null, bool download_only = false)
        {
            // no new additions while the queue is running
            if (isBusy) return;

            // A packed item is not queued itself; its pack is queued in its place with the same
            // callback and flag.
            if (data.pack != null)
            {
                Add(data.pack, dlgt, download_only);
                return;
            }

            // Download-only requests leave refcount alone and call routine.Add even when the item
            // is already queued.
            if (download_only)
            {
                data.onCompleted += dlgt;
                data.isDownloadOnly = download_only;
                routine.Add(data);
            }
            else if (routine.Contains(data))
            {
                // An item already in the queue gains a reference and another callback instead of
                // being added a second time.
                data.refcount += 1;
                data.onCompleted += dlgt;
                data.isDownloadOnly = download_only;
            }
            else
            {
                data.refcount += 1;
                data.onCompleted += dlgt;
                data.isDownloadOnly = download_only;
                routine.Add(data);
            }
        }

        public void Add(Data[] data, Action<Data> dlgt = null, bool download_only = false)
        {
            // A null collection adds nothing.
            if (data == null) return;

            for (int i = 0, max = data.Length; i < max; i++)
            {
                Add(data[i], dlgt, download_only);
            }
        }

        public void Add(List<Data> data, Action<Data> dlgt = null, bool download_only = false)
        {
            if (data == null) return;

            for (int i = 0, max = data.Count; i < max; i++)
            {
                Add(data[i], dlgt, download_only);
            }
        }
        
        /// <summary>
        /// Run.
        /// </summary>
        /// <param name="finished"></param>
        public void Run(Action<SimplexLoader> finished = null, Action<string, Exception> error = null, Action<string, Exception> warning = null, bool retry = true)
        {
            if (isBusy) return;
            
            // Handlers are bound on every run, so each batch reports through this loader.
            routine.onFinished = OnFinished;
            routine.onSuccess = OnSuccess;
            routine.onFailed = OnFailed;

            onFinished = finished;
            onError = error;
            onWarning = warning;

            StartCoroutine(routine.Run(true));
            isBusy = true;
        }

        public void Abort()
        {
            routine.Abort();
        }

        /// <summary>
        /// event of success.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="bytes"></param>
        /// <param name="write"></param>
        void OnSuccess(Data data, byte[] bytes, bool write)
        {
            // write to disc
            if (bytes != null && write)
            {
                // Manager.Save returns its exception instead of throwing, so a failed write
                // becomes a warning and the run continues.
                var exception = Manager.Save(data, bytes);
                if (exception != null)
                {
                    // fullpath
                    var path = Manager.AssetPath + data.fullPath;

                    onWarning?.Invoke(path, exception);
                }
            }
        }

        /// <summary>
        /// event of failed.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="exception"></param>
        void OnFailed(string path, Exception exception)
        {
            // The whole batch stops at the first failure, before the error callback runs.
            Abort();

            onError?.Invoke(path, exception);
        }

        /// <summary>
        /// event of finish.
        /// </summary>
        /// <param name="_routine"></param>
        void OnFinished(LoadRoutine _routine)
        {
            routine.Clear();

            // Cleared before onFinished, so the finished callback can add and run a new batch.
            isBusy = false;

            onFinished?.Invoke(this);
        }

        void Awake()
        {
            routine = gameObject.AddComponent<LoadRoutine>();
        }

        void OnDestroy()
        {
            if (routine != null)
            {
                Destroy(routine); routine = null;
            }
        }
    }
}
