using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's setup of AlmeFen: the CDN address and the bundle version the server reports decide
/// where the asset list and the bundles are fetched from (CDN + "AssetBundle/" + version + "/"),
/// and the list is fetched as soon as the version is known. It also keeps the AlmeFen loader
/// object alive across scenes.
/// </summary>
public class AssetbundleLoader
{
    private const string FOLDER = "AssetBundle/";

    private static AssetbundleLoader m_Instance;
    private static string m_CDNUrl = string.Empty;

    private AlmeFen.Loader m_Loader;
    private string m_ListKey;   // address and cache folder of the list read last
    private bool m_IsListDownloaded;

    public static AssetbundleLoader getInstance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new AssetbundleLoader();
            }
            m_Instance.PrepareLoader();
            return m_Instance;
        }
    }

    /// <summary>
    /// True once the asset list of the current version is parsed into AlmeFen's index.
    /// </summary>
    public bool IsListDownloaded
    {
        get
        {
            return m_IsListDownloaded;
        }
    }

    public static void setCDNUrl(string url)
    {
        m_CDNUrl = url ?? string.Empty;
        if (m_CDNUrl.Length > 0 && !m_CDNUrl.EndsWith("/"))
        {
            m_CDNUrl += "/";
        }
    }

    /// <summary>
    /// Points AlmeFen at this version's folder and fetches its list. The same address twice keeps
    /// the list already read.
    /// </summary>
    public static void setDownloadAssetbundleVersion(string version)
    {
        getInstance.LoadList(m_CDNUrl + FOLDER + version + "/", version);
    }

    /// <summary>
    /// Every downloadable entry of the main list (entries inside a pack come with their pack).
    /// </summary>
    public List<AlmeFen.Data> getAllData()
    {
        List<AlmeFen.Data> result = new List<AlmeFen.Data>();
        foreach (AlmeFen.Data data in AlmeFen.Manager.packData.dataList)
        {
            if (data.IsAsset || data.type == AlmeFen.Define.EntryType.Raw || data.type == AlmeFen.Define.EntryType.Pack)
            {
                result.Add(data);
            }
        }
        return result;
    }

    private void LoadList(string url, string version)
    {
        // The cache folder is part of the key: another folder means another set of files.
        string key = url + " " + AlmeFen.Manager.AssetPath;
        if (m_IsListDownloaded && key == m_ListKey)
        {
            return;
        }

        m_ListKey = key;
        m_IsListDownloaded = false;

        AlmeFen.Manager.hostUrl = url;
        AlmeFen.Manager.dataVersion = version;
        // A new version starts from an empty index.
        AlmeFen.Manager.packData = new AlmeFen.Manager.Pack();
        AlmeFen.Manager.packDictionary.Clear();

        AlmeFen.Initializer initializer = new AlmeFen.Initializer();
        initializer.onCompleted = () =>
        {
            // A late answer for an older address is ignored.
            if (key == m_ListKey)
            {
                m_IsListDownloaded = true;
            }
        };
        initializer.onError = (string path, System.Exception e) =>
        {
            Debug.LogError("AssetbundleLoader: asset list failed, " + path + " " + e);
        };
        initializer.Load();
    }

    /// <summary>
    /// AlmeFen's loader works only while its component exists; it is made here once and kept
    /// through scene changes.
    /// </summary>
    private void PrepareLoader()
    {
        if (m_Loader != null)
        {
            return;
        }

        m_Loader = Object.FindObjectOfType<AlmeFen.Loader>();
        if (m_Loader == null)
        {
            GameObject obj = new GameObject("AlmeFen");
            Object.DontDestroyOnLoad(obj);
            m_Loader = obj.AddComponent<AlmeFen.Loader>();
        }
    }
}
