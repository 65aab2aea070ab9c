using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using ElneRo;

/// <summary>
/// Loads the game's art and sound by id through AlmeFen and hands them to the UI. Each kind lives in
/// its own folder of the asset list (see the path constants); an id becomes folder + id + extension,
/// e.g. LoadCharacter("116") reads "Character/116.png".
/// </summary>
public class AssetBundleManager : AssetBundleManagerBase<AssetBundleManager>
{
    private const string UI_PATH = "UI/";
    private const string CHARACTER_HEAD_PATH = "CharacterHead/";
    private const string CHARACTER_NAME_PATH = "CharacterName/";
    private const string CHARACTER_SPINE_PATH = "CharacterSpine/";
    private const string GUARDIAN_PATH = "Guardian/";
    private const string GUARDIAN_NAME_PATH = "GuardianName/";
    private const string GUARDIAN_SPINE_PATH = "GuardianSpine/";
    private const string VOICE_PATH = "Voice/";
    private const string ATLAS_PATH = "Atlas/";

    public void LoadUI(string id, RawImage target = null, bool isCache = false, UnityAction onLoaded = null)
    {
        LoadTexture(UI_PATH, id, target, isCache, onLoaded);
    }

    public void LoadCharacterHead(string id, RawImage target = null, bool isCache = false, UnityAction onLoaded = null)
    {
        LoadTexture(CHARACTER_HEAD_PATH, id, target, isCache, onLoaded);
    }

    public void LoadCharacterName(string id, RawImage target = null, bool isCache = false, UnityAction onLoaded = null)
    {
        LoadTexture(CHARACTER_NAME_PATH, id, target, isCache, onLoaded);
    }

    public void LoadCharacterName(string id, RawImage target, UnityAction onLoaded)
    {
        LoadTexture(CHARACTER_NAME_PATH, id, target, false, onLoaded);
    }

    public void LoadCharacterSpine(string id, SkeletonGraphic target = null, bool isCache = false, UnityAction onLoaded = null)
    {
        LoadSkeleton(CHARACTER_SPINE_PATH, id, target, isCache, onLoaded);
    }

    public void LoadGuardian(string id, RawImage target = null, bool isCache = false, UnityAction onLoaded = null)
    {
        LoadTexture(GUARDIAN_PATH, id, target, isCache, onLoaded);
    }

    public void LoadGuardianName(string id, RawImage target = null, bool isCache = false, UnityAction onLoaded = null)
    {
        LoadTexture(GUARDIAN_NAME_PATH, id, target, isCache, onLoaded);
    }

    public void LoadGuardianSpine(string id, SkeletonGraphic target = null, bool isCache = false, UnityAction onLoaded = null)
    {
        LoadSkeleton(GUARDIAN_SPINE_PATH, id, target, isCache, onLoaded);
    }

    public void LoadVoice(string id, AudioSource target, bool isCache, UnityAction onLoaded)
    {
        LoadAudio(VOICE_PATH, id, target, isCache, onLoaded);
    }

    /// <summary>
    /// The sprite atlas of that tag, handed to action.
    /// </summary>
    public void LoadAtlas(string tag, System.Action<SpriteAtlas> action, bool isCache, UnityAction onLoaded)
    {
        System.Action<Object> apply = null;
        if (action != null)
        {
            apply = (obj) => action(obj as SpriteAtlas);
        }
        Load(ATLAS_PATH + tag + ".spriteatlas", typeof(SpriteAtlas), apply, isCache, onLoaded, action != null);
    }

    /// <summary>
    /// Any entry of the asset list by its full path. It waits for the next Preload.
    /// </summary>
    public void LoadAsset(string path, bool isCache)
    {
        Load(path, null, null, isCache, null, false);
    }
}

/// <summary>
/// What the asset managers share. A Load call with a target or a callback starts at once; one with
/// neither only names an asset for the next Preload. Preload starts the named ones and calls back
/// when everything asked for before it has finished. Loaded objects asked for with isCache, or for
/// a Preload, stay in a cache until UnloadUnusedAsset, and a cached asset is handed out in the
/// next frame (a Preload does not wait for it), so that what the caller does to the target after
/// asking comes first. A picture shows the RawImage it fills. A failed load leaves the target as
/// it was, but its callback still runs.
/// </summary>
public abstract class AssetBundleManagerBase<T> : MonoBehaviourSingleton<T> where T : MonoBehaviour
{
    protected const string BACKGROUND_PATH = "Background/";
    protected const string CHARACTER_PATH = "Character/";
    protected const string BGM_PATH = "BGM/";
    protected const string SOUND_PATH = "Sound/";

    protected class Request
    {
        public string path;
        public System.Type type;
        public AlmeFen.Data data;
        public System.Action<Object> apply;
        public UnityAction onLoaded;
        public bool keep;
        public bool downloadOnly;
        public bool counted;
        public bool added;
        public int attempt;
        public bool started;
        public bool done;
    }

    /// <summary>
    /// Asked for but not started: they wait for Preload.
    /// </summary>
    private List<Request> m_Waiting = new List<Request>();
    /// <summary>
    /// Started and not yet through.
    /// </summary>
    private List<Request> m_Running = new List<Request>();
    private Dictionary<string, Object> m_Cache = new Dictionary<string, Object>();
    /// <summary>
    /// Entries for paths the list does not have; they are fetched from the host the same way.
    /// </summary>
    private Dictionary<string, AlmeFen.Data> m_ExtraData = new Dictionary<string, AlmeFen.Data>();

    private int m_Batches;
    private int m_LoadingShown;
    private float m_CurrentDownloadCount, m_TotalDownloadCount;
    private long m_CurrentDownloadSize;
    private double m_DownloadSize;

    /// <summary>
    /// Files downloaded so far for the running Preloads.
    /// </summary>
    public float CurrentDownloadCount
    {
        get { return m_CurrentDownloadCount; }
    }

    /// <summary>
    /// Files the running Preloads have to download.
    /// </summary>
    public float TotalDownloadCount
    {
        get { return m_TotalDownloadCount; }
    }

    /// <summary>
    /// Bytes downloaded so far for the running Preloads (the list's sizes), at most the size the
    /// caller gave.
    /// </summary>
    public long CurrentDownloadSize
    {
        get
        {
            if (m_DownloadSize > 0 && m_CurrentDownloadSize > m_DownloadSize)
            {
                return (long)m_DownloadSize;
            }
            return m_CurrentDownloadSize;
        }
    }

    protected override void OnAwake()
    {
        // Loads in flight and the cache outlive scene changes.
        DontDestroyOnLoad(gameObject);
    }

    public void LoadCharacter(string id, RawImage target = null, bool isCache = false, UnityAction onLoaded = null)
    {
        LoadTexture(CHARACTER_PATH, id, target, isCache, onLoaded);
    }

    /// <summary>
    /// With showLoadingUI the loading popup is up while the picture downloads.
    /// </summary>
    public void LoadBackground(string id, RawImage target = null, bool showLoadingUI = false, UnityAction onLoaded = null)
    {
        LoadTexture(BACKGROUND_PATH, id, target, false, onLoaded, showLoadingUI);
    }

    public void LoadBGM(string id, AudioSource target = null, bool isCache = false, UnityAction onLoaded = null)
    {
        LoadAudio(BGM_PATH, id, target, isCache, onLoaded);
    }

    public void LoadSound(string id, AudioSource target = null, bool isCache = false, UnityAction onLoaded = null)
    {
        LoadAudio(SOUND_PATH, id, target, isCache, onLoaded);
    }

    /// <summary>
    /// Starts every asset named since the last Preload and calls back once those and the loads
    /// already running are through. With showLoading the loading popup is up while files download;
    /// with isDownloadOnly the named assets are only fetched into the cache (the title's update);
    /// downloadSize is the byte total the caller shows, which CurrentDownloadSize does not pass.
    /// </summary>
    public void Preload(UnityAction callback, bool showLoading = false, bool isDownloadOnly = false, double downloadSize = 0)
    {
        List<Request> waiting = new List<Request>(m_Waiting);
        m_Waiting.Clear();
        List<Request> batch = new List<Request>(m_Running);
        batch.AddRange(waiting);

        Track(batch, isDownloadOnly, downloadSize);

        foreach (Request request in waiting)
        {
            Begin(request);
        }

        if (batch.TrueForAll(r => r.done))
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }

        StartCoroutine(WaitBatch(batch, callback, showLoading));
    }

    /// <summary>
    /// Drops the cached assets; they are loaded again when next asked for.
    /// </summary>
    public void UnloadUnusedAsset()
    {
        m_Cache.Clear();
    }

    protected void LoadTexture(string folder, string id, RawImage target, bool isCache, UnityAction onLoaded, bool showLoadingUI = false)
    {
        Load(folder + id + ".png", typeof(Texture2D), Fill(target, (t, obj) => { t.texture = obj as Texture; t.gameObject.SetActive(true); }), isCache, onLoaded, target != null, false, showLoadingUI);
    }

    protected void LoadSkeleton(string folder, string id, SkeletonGraphic target, bool isCache, UnityAction onLoaded)
    {
        Load(folder + id + ".asset", typeof(SkeletonDataAsset), Fill(target, (t, obj) => t.skeletonDataAsset = obj as SkeletonDataAsset), isCache, onLoaded, target != null);
    }

    protected void LoadAudio(string folder, string id, AudioSource target, bool isCache, UnityAction onLoaded)
    {
        Load(folder + id + ".ogg", typeof(AudioClip), Fill(target, (t, obj) => t.clip = obj as AudioClip), isCache, onLoaded, target != null);
    }

    /// <summary>
    /// What to do with the loaded object for a target: assign it, unless the target was destroyed
    /// meanwhile. Null without a target.
    /// </summary>
    protected static System.Action<Object> Fill<C>(C target, System.Action<C, Object> assign) where C : Object
    {
        if (target == null)
        {
            return null;
        }
        return (obj) =>
        {
            if (target != null)
            {
                assign(target, obj);
            }
        };
    }

    /// <summary>
    /// hasTarget: the call names something to fill, so it starts now even without a callback.
    /// downloadOnly: the file is only fetched into the cache; no object is loaded.
    /// showLoadingUI: the loading popup is up while the file downloads.
    /// </summary>
    protected void Load(string path, System.Type type, System.Action<Object> apply, bool isCache, UnityAction onLoaded, bool hasTarget, bool downloadOnly = false, bool showLoadingUI = false)
    {
        Object cached;
        if (m_Cache.TryGetValue(path, out cached) && cached != null)
        {
            if (apply != null || onLoaded != null)
            {
                StartCoroutine(DeliverCached(cached, apply, onLoaded));
            }
            return;
        }

        Request request = new Request();
        request.path = path;
        request.type = type;
        request.data = GetData(path);
        request.apply = apply;
        request.onLoaded = onLoaded;
        request.keep = isCache || (!hasTarget && onLoaded == null);
        request.downloadOnly = downloadOnly;

        if (!hasTarget && onLoaded == null)
        {
            m_Waiting.Add(request);
            return;
        }

        List<Request> batch = new List<Request>();
        batch.Add(request);
        if (showLoadingUI)
        {
            Track(batch, false, 0);
        }

        Begin(request);

        if (showLoadingUI && !request.done)
        {
            StartCoroutine(WaitBatch(batch, null, true));
        }
    }

    /// <summary>
    /// Counts the files of a batch that must be downloaded. The counts start again from zero when
    /// no other batch is running.
    /// </summary>
    private void Track(List<Request> batch, bool isDownloadOnly, double downloadSize)
    {
        if (m_Batches == 0)
        {
            m_CurrentDownloadCount = 0;
            m_TotalDownloadCount = 0;
            m_CurrentDownloadSize = 0;
            m_DownloadSize = 0;
        }
        if (downloadSize > 0)
        {
            m_DownloadSize += downloadSize;
        }

        foreach (Request request in batch)
        {
            if (isDownloadOnly && !request.started)
            {
                request.downloadOnly = true;
            }
            if (!request.counted && !AlmeFen.Manager.Exists(request.data))
            {
                request.counted = true;
                m_TotalDownloadCount += 1;
            }
        }
    }

    private AlmeFen.Data GetData(string path)
    {
        AlmeFen.Data data = AlmeFen.Manager.GetData(path);
        if (data != null)
        {
            return data;
        }
        if (!m_ExtraData.TryGetValue(path, out data))
        {
            int slash = path.LastIndexOf('/') + 1;
            int dot = path.LastIndexOf('.');
            data = new AlmeFen.Data();
            data.type = AlmeFen.Define.EntryType.Asset;
            data.path = path.Substring(0, slash);
            data.file = dot > slash ? path.Substring(slash, dot - slash) : path.Substring(slash);
            data.ext = dot > slash ? path.Substring(dot + 1) : string.Empty;
            m_ExtraData[path] = data;
        }
        return data;
    }

    private bool IsReady(Request request)
    {
        AlmeFen.Data holder = request.data.pack != null ? request.data.pack : request.data;
        if (request.downloadOnly)
        {
            return holder.IsExists || holder.IsLoaded;
        }
        return holder.IsLoaded;
    }

    private void Begin(Request request)
    {
        request.started = true;
        if (!m_Running.Contains(request))
        {
            m_Running.Add(request);
        }

        if (IsReady(request))
        {
            Finish(request);
            return;
        }

        // The loader object must exist before anything is queued on it.
        AssetbundleLoader loader = AssetbundleLoader.getInstance;
        // The loader keeps every handler given during one batch, so they are given only by the
        // call that starts a batch.
        bool isNewBatch = AlmeFen.Loader.IsDone;
        request.added = !request.downloadOnly;
        AlmeFen.Loader.Add(request.data, (data) => OnCompleted(request), request.downloadOnly);
        AlmeFen.Loader.Run(isNewBatch ? (System.Action)OnBatchEnd : null, isNewBatch ? OnError : null, isNewBatch ? OnError : null, true);
    }

    /// <summary>
    /// A file asked for again after its first load in the running batch has already been let go
    /// gets no callback from that batch (the loader only adds the callback to the entry it has
    /// done); such requests are asked for once more when the batch is over.
    /// </summary>
    private void OnBatchEnd()
    {
        foreach (Request request in m_Running.ToArray())
        {
            if (request.added && !request.done)
            {
                StartCoroutine(Retry(request));
            }
        }
    }

    private void OnCompleted(Request request)
    {
        if (request.done)
        {
            return;
        }
        if (!IsReady(request) && request.attempt == 0)
        {
            // Another file's failure stops the whole loader batch; this one is asked for once more
            // after that batch has ended.
            request.attempt++;
            StartCoroutine(Retry(request));
            return;
        }
        Finish(request);
    }

    private IEnumerator Retry(Request request)
    {
        if (request.added)
        {
            AlmeFen.Manager.Unload(request.data, false);
            request.added = false;
        }
        yield return new WaitUntil(() => AlmeFen.Loader.IsDone);
        Begin(request);
    }

    private void Finish(Request request)
    {
        request.done = true;
        m_Running.Remove(request);

        AlmeFen.Data holder = request.data.pack != null ? request.data.pack : request.data;
        if (request.counted && (holder.IsExists || holder.IsLoaded))
        {
            m_CurrentDownloadCount += 1;
            m_CurrentDownloadSize += request.data.size;
        }

        Object obj = null;
        if (!request.downloadOnly && IsReady(request))
        {
            obj = AlmeFen.Manager.Load(request.data, request.type);
        }
        if (request.added)
        {
            // The object outlives its bundle, so the bundle is let go at once.
            AlmeFen.Manager.Unload(request.data, false);
            request.added = false;
        }

        if (obj != null && request.keep)
        {
            m_Cache[request.path] = obj;
        }
        if (obj == null && !request.downloadOnly)
        {
            Debug.LogWarning(GetType().Name + ": " + request.path + " could not be loaded");
        }

        Deliver(obj, obj != null ? request.apply : null, request.onLoaded);
    }

    /// <summary>
    /// The caller's code runs inside the loader; an exception in it is logged so that loading goes
    /// on.
    /// </summary>
    private void Deliver(Object obj, System.Action<Object> apply, UnityAction onLoaded)
    {
        try
        {
            if (apply != null)
            {
                apply(obj);
            }
            if (onLoaded != null)
            {
                onLoaded();
            }
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    private IEnumerator DeliverCached(Object obj, System.Action<Object> apply, UnityAction onLoaded)
    {
        yield return null;
        Deliver(obj, apply, onLoaded);
    }

    private IEnumerator WaitBatch(List<Request> batch, UnityAction callback, bool showLoading)
    {
        m_Batches++;

        bool shown = false;
        if (showLoading && m_TotalDownloadCount > m_CurrentDownloadCount)
        {
            shown = true;
            if (m_LoadingShown++ == 0)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Loading);
            }
        }

        yield return new WaitUntil(() => batch.TrueForAll(r => r.done));

        m_Batches--;

        if (shown && --m_LoadingShown == 0)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.Loading);
        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// The loader's errors and warnings alike are only logged: the requests learn of a failure
    /// from their entry's state.
    /// </summary>
    private void OnError(string path, System.Exception e)
    {
        Debug.LogWarning(GetType().Name + ": " + e.Message);
    }
}
