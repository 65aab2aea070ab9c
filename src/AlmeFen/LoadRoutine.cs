namespace AlmeFen 
{
    using UnityEngine;
    using UnityEngine.Networking;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// One loading lane. It takes its queued entries in order: an entry not in the cache is
    /// downloaded from the host (handed to onSuccess for writing), then, unless it is download-only,
    /// its bundle (or raw bytes) is loaded. Each entry's onCompleted runs when it is through, also
    /// when it failed or was aborted, so the entry's state tells the caller what happened.
    /// </summary>
    public class LoadRoutine : MonoBehaviour {

        /// <summary>
        /// Attempts per download when Run is given retry; a refused file (4xx) is not tried again.
        /// </summary>
        protected const int            RETRY_MAX   = 3;
        /// <summary>
        /// Seconds a download may take.
        /// </summary>
        protected const int            TIMEOUT     = 60;

        public System.Action<LoadRoutine>           onFinished  = null;
        public System.Action<Data, byte[], bool>    onSuccess   = null;
        public System.Action<string, Exception>     onFailed    = null;

        protected List<Data>            queue       = new List<Data>();
        protected int                   cursor      = 0;        // 次に取り掛かるデータ
        protected int                   loaded      = 0;
        protected bool                  running     = false;
        protected bool                  abort       = false;

        /// <summary>
        /// Entries finished so far; Loader divides the sum over all lanes by its entry count.
        /// </summary>
        public float TotalProgress {
            get {
                return loaded;
            }
        }

        public int LoadedCounter {
            get {
                return loaded;
            }
        }

        /// <summary>
        /// True while running and while entries wait, so a lane given work but not yet started
        /// does not count as done.
        /// </summary>
        public bool IsBusy {
            get {
                return running || cursor < queue.Count;
            }
        }

        /// <summary>
        /// Entries still waiting; the free lane is the one with the least.
        /// </summary>
        public int Duty {
            get {
                return queue.Count - cursor;
            }
        }

        public void Add(Data data) {
            queue.Add(data);
        }

        public bool Contains(Data data) {
            return queue.Contains(data);
        }

        /// <summary>
        /// Works through the queue, including entries added while it runs. A second Run while one
        /// is going ends at once; the running one takes the new entries.
        /// </summary>
        public IEnumerator Run(bool retry) {
            if (running) {
                yield break;
            }

            running = true;

            while (cursor < queue.Count) {
                if (abort) {
                    Drain();
                    break;
                }

                var data = queue[cursor];
                
                var step = Process(data, retry);
                while (step.MoveNext()) {
                    yield return step.Current;
                }

                cursor ++;
                loaded ++;

                Complete(data);
            }

            running = false;

            if (onFinished != null) {
                onFinished(this);
            }
        }

        /// <summary>
        /// Stops after the entry in hand; the entries still waiting are handed back unloaded.
        /// </summary>
        public void Abort() {
            abort = true;

            if (!running) {
                Drain();
            }
        }

        public void Clear() {
            queue.Clear();
            cursor  = 0;
            loaded  = 0;
            abort   = false;
        }

        protected IEnumerator Process(Data data, bool retry) {
            // The same entry may sit in another lane too; that lane finishes it first.
            while (data.IsDownloading || data.IsLoading) {
                yield return null;
            }

            if (data.IsLoaded) {
                yield break;
            }
            if (data.isDownloadOnly && data.IsExists) {
                yield break;
            }

            if (data.IsUnknown) {
                data.state = Manager.Exists(data) ? Data.State.Exists : Data.State.NotExists;
            }

            byte[] bytes = null;

            if (data.IsNeedDownload) {
                string url = Manager.hostUrl + data.fullPath;
                Exception error = null;

                data.state = Data.State.Downloading;

                for (int attempt = 1; ; attempt ++) {
                    Verbose.Log("download " + url + (attempt > 1 ? " (retry " + attempt + ")" : ""));

                    long code = 0;

                    if (string.IsNullOrEmpty(Manager.hostUrl)) {
                        error = new Exception(url + ": no host set", Exception.Code.FileIO);
                    } else {
                        var request = UnityWebRequest.Get(url);
                        request.timeout = TIMEOUT;

                        yield return request.SendWebRequest();

                        code = request.responseCode;

                        if (request.error == null && code == 200) {
                            bytes = request.downloadHandler.data ?? new byte[0];
                        } else if (code == 0) {
                            error = new Exception(url + ": " + request.error, Exception.Code.Timeout);
                        } else {
                            error = new Exception(url + ": " + request.error, Exception.Code.FileIO);
                        }
                        request.Dispose();
                    }

                    if (bytes != null &&
                        !string.IsNullOrEmpty(data.md5) &&
                        string.Compare(Manager.Md5(bytes), data.md5, System.StringComparison.OrdinalIgnoreCase) != 0
                    ) {
                        bytes = null;
                        error = new Exception(url + ": md5 mismatch", Exception.Code.Md5Hash);
                    }

                    // 4xx means the host does not have it, so asking again does not help.
                    bool refused = code >= 400 && code < 500;

                    if (bytes != null || !retry || refused || abort || attempt >= RETRY_MAX) {
                        break;
                    }
                }

                if (bytes == null) {
                    data.state = Data.State.NotExists;
                    Fail(url, error);
                    yield break;
                }

                data.state = Data.State.Exists;

                if (onSuccess != null) {
                    onSuccess(data, bytes, true);
                }
            }

            if (data.isDownloadOnly) {
                yield break;
            }

            // 読み込み
            string file = Manager.AssetPath + data.fullPath;

            if (bytes == null) {
                try {
                    bytes = System.IO.File.ReadAllBytes(file);
                } catch (System.Exception e) {
                    data.state = Data.State.NotExists;
                    Fail(file, new Exception(file + ": " + e.Message, Exception.Code.FileIO));
                    yield break;
                }
            }

            Verbose.Log("load " + data.fullPath);

            data.state = Data.State.Loading;

            if (data.IsAsset || data.type == Define.EntryType.Pack) {
                data.asset = AssetBundle.LoadFromMemory(bytes);
                data.asset.name = data.fullPath;
            } else {
                data.bytes = bytes;
            }

            data.state = Data.State.Loaded;
        }

        protected void Fail(string path, Exception e) {
            Verbose.Log("failed " + e.Message);

            if (onFailed != null) {
                onFailed(path, e);
            }
        }

        /// <summary>
        /// Callbacks are taken off before they run, so a later request of the same entry does not
        /// call earlier requesters again.
        /// </summary>
        protected void Complete(Data data) {
            var completed = data.onCompleted;
            data.onCompleted = null;

            if (completed != null) {
                completed(data);
            }
        }

        protected void Drain() {
            while (cursor < queue.Count) {
                var data = queue[cursor];
                cursor ++;
                Complete(data);
            }
        }
    }
}
