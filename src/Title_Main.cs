/*
 * Takes the title screen from its intro animation through platform sign-in, server choice, login
 * or character creation, and the download of changed data tables and missing asset bundles, then
 * loads the "LoadingTable" scene. After the intro tween, control passes down a chain of callbacks:
 * auth with retries, the asset bundle version and list, the master version and server list, and
 * then a tap on the touch button that logs in to the chosen server. Table and asset downloads are
 * queued as actions in m_QueueInfo and run one at a time, and each finishing callback starts
 * NextQueue. While m_IsUpdating is set, Update redraws a progress bar from the per-stage sizes and
 * the m_DownloadType that these steps share.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using System;
using System.Text;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using ElneRo;
using CLASS;
using ENUM;

public class Title_Main : GamePanel {
    public Transform mask_Transform, logo_Transform;

    public RectTransform cloud_Rect, temple_Rect, torii_Rect;

    public GameObject templeWave_Obj, templeNormal_Obj, pillarWave_Obj, pillarNormal_Obj,
                      loading_Obj, info_Obj, buttons_Obj, serverButton_Obj, touchButton_Obj,
                      newsButton_Obj, accountButton_Obj, creating_Obj, clearSaveButton_Obj;

    public Text creating_Text, assetLoading_Text;
    private Sequence TextSequence;

    public AudioClip bgmClip;

    /// <summary>
    /// Selects which stage Loading reports. The table stages come in the same order that
    /// CheckTableSize queues them, and Loading offsets each stage's progress by the sizes of the
    /// stages before it; Local counts checked items instead of bytes.
    /// </summary>
    public enum DownloadType : int {
        Master = 0,
        MasterSometimes,
        MasterMonth,
        MasterDaily,
        MasterIdle,
        MasterChar,
        MasterSeldom,
        Trans,
        AssetBundle,
        Local
    }

    public Text loading_Text;

    /// <summary>
    /// Length in seconds of the cloud, temple and torii moves in TitleAnimation; the mask fade and
    /// the later steps have their own timings.
    /// </summary>
    private float m_Duration = 3f;

    /// <summary>
    /// m_IsUpdating makes Update call Loading every frame; m_IsCreated ends the CreatingAnimation
    /// loop once a character has been created.
    /// </summary>
    private bool m_IsUpdating, m_IsCreated;

    /// <summary>
    /// Server key used by DoLogin, Player_Create and the server list lookups; SetServerInfo sets it
    /// and UpdateServerInfo replaces it.
    /// </summary>
    private string m_TargetServer;

    /// <summary>
    /// Dot counter for CreatingAnimation, kept between its ticks.
    /// </summary>
    private int count;

    private float m_DownloadSize;
    private DownloadType m_DownloadType;
    private bool m_TransUpdate = false;

    /// <summary>
    /// Byte sizes of each pending download, filled by CheckSize and LoadLocalData_Pre. A table that
    /// needs no update keeps the zero set in CheckTableSize, so it adds nothing to the totals.
    /// m_CurrentProgress and m_TotalProgress hold either bytes or item counts, depending on
    /// m_DownloadType.
    /// </summary>
    private double m_MasterSize, m_MasterSometimesSize, m_MasterMonthSize, m_MasterIdleSize, m_MasterDailySize, m_MasterCharSize, m_MasterSeldomSize, m_TransSize, m_AssetSize,
        m_CurrentProgress, m_TotalProgress;

    /// <summary>
    /// Gates the touch button so a second tap can't start another login; it is cleared on the tap
    /// and set again only when the player declines the download prompt.
    /// </summary>
    private bool m_CanClick = true;

    /// <summary>
    /// Set once the local asset scan has run, so a later login goes straight to the download prompt
    /// without scanning again.
    /// </summary>
    private bool m_AssetChecked;

    /// <summary>
    /// Pending download actions, run in order by NextQueue; each action's completion starts the
    /// next one.
    /// </summary>
    private Queue<QueueInfo> m_QueueInfo = new Queue<QueueInfo>();
    private List<string> m_AssetList = new List<string>();

    private QueueInfo m_CurrentQueueInfo;

    // Use this for initialization
    private void Start() {
        // The touch button is not wired here; SetServerInfo attaches it once the server list has
        // arrived.
        EventListener.Get(serverButton_Obj).onClick = OnClick;
        EventListener.Get(newsButton_Obj).onClick = OnClick;
        EventListener.Get(accountButton_Obj).onClick = OnClick;
        EventListener.Get(clearSaveButton_Obj).onClick = OnClick;

        BetterStreamingAssets.Initialize();

        m_CanClick = true;
    }

    // Update is called once per frame
    private void Update() {
        // The progress UI is rebuilt each frame only while a stage is active; otherwise the panel
        // is hidden.
        if (m_IsUpdating) {
            Loading();
        }
        else {
            if (loading_Obj.activeSelf) {
                loading_Obj.SetActive(false);
            }
        }
    }

    public override void In() {
        // The logo starts invisible and is faded in at the end of TitleAnimation.
        logo_Transform.SetAlpha(0);

        // Audio switches are applied only when a stored value exists; otherwise the AudioManager
        // is left untouched.
        if (ObscuredPrefs.HasKey("BGM")) {
            MonoBehaviourSingleton<AudioManager>.Instance.EnableBGM(ObscuredPrefs.GetBool("BGM"));
        }
        if (ObscuredPrefs.HasKey("Effect")) {
            MonoBehaviourSingleton<AudioManager>.Instance.EnableEffect(ObscuredPrefs.GetBool("Effect"));
        }

        // Taps on the touch area do nothing until the server list arrives and SetServerInfo
        // attaches OnClick again.
        EventListener.Get(touchButton_Obj).onClick = null;

        assetLoading_Text.text = Localization.GetString("015000090");

        base.In();
    }

    protected override void OnIn() {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMFadeIn(bgmClip);

        // Kill(true) completes and stops any dot sequence left from CreatingAnimation before the
        // title plays again.
        TextSequence.Kill(true);
        // The account switch and bind button is hidden on iOS.
        accountButton_Obj.SetActive(Application.platform != RuntimePlatform.IPhonePlayer);

        // The animation ends by starting platform auth, so the whole login chain begins here.
        TitleAnimation();

        API.EventLog("GAME_START");
    }

    protected override void OnOut() {
        MonoBehaviourSingleton<PanelManager>.Instance.RemovePanel(GamePanelType.Title);
    }

    /// <summary>
    /// Draws the bar and the "current/max" text for the active stage. singleSize is GameAPI's
    /// progress on the request in flight, and it is scaled by that stage's byte size.
    /// </summary>
    private void Loading() {
        loading_Obj.SetActive(true);

        Text percentageText = Utility.GetComponent<Text>(loading_Obj, "Info/Texts/Percentage_Text");
        RectTransform maskRect = Utility.GetComponent<RectTransform>(loading_Obj, "Mask/Mask_Image");
        double singleSize = MonoBehaviourSingleton<GameAPI>.Instance.SingleProgress;

        // For Local the total is the item count set by SetProgress; for downloads it is the byte
        // sum of every pending table plus the asset bundles.
        double totalSize = m_DownloadType == DownloadType.Local 
            ? m_TotalProgress 
            : m_MasterSometimesSize + m_MasterMonthSize + m_MasterDailySize + m_MasterIdleSize + m_MasterCharSize + m_MasterSeldomSize + m_TransSize + m_AssetSize;

        // For table stages, the bytes done in the current stage are its size times singleSize;
        // AssetBundle and Local keep the stored value, which for Local is the count from
        // UpdateProgress.
        m_CurrentProgress = m_DownloadType == DownloadType.MasterSometimes
            ? m_MasterSometimesSize * singleSize
            : m_DownloadType == DownloadType.MasterMonth
            ? m_MasterMonthSize * singleSize
            : m_DownloadType == DownloadType.MasterDaily
            ? m_MasterDailySize * singleSize
            : m_DownloadType == DownloadType.MasterIdle
            ? m_MasterIdleSize * singleSize
            : m_DownloadType == DownloadType.MasterChar
            ? m_MasterCharSize * singleSize
            : m_DownloadType == DownloadType.MasterSeldom
            ? m_MasterSeldomSize * singleSize
            : m_DownloadType == DownloadType.Trans
            ? m_TransSize * singleSize
            : m_CurrentProgress;

        // Adds the full sizes of the stages that run earlier in the queue. Example: Sometimes is
        // 2,000,000 bytes, Month is 0, Daily is 500,000 and the assets are 3,000,000. During Daily
        // with singleSize 0.5, current is 250,000 + 2,000,000 = 2,250,000 of a 5,500,000 total.
        // That shows as "2.25 MB/5.50 MB" with a bar about 601 wide. AssetBundle reads the bytes
        // already fetched from AssetBundleManager.
        double currentProgress =
           m_DownloadType == DownloadType.MasterSometimes
            ? m_CurrentProgress
            : m_DownloadType == DownloadType.MasterMonth
            ? m_CurrentProgress + m_MasterSometimesSize
            : m_DownloadType == DownloadType.MasterDaily
            ? m_CurrentProgress + m_MasterSometimesSize + m_MasterMonthSize
            : m_DownloadType == DownloadType.MasterIdle
            ? m_CurrentProgress + m_MasterSometimesSize + m_MasterMonthSize + m_MasterDailySize
            : m_DownloadType == DownloadType.MasterChar
            ? m_CurrentProgress + m_MasterSometimesSize + m_MasterMonthSize + m_MasterDailySize + m_MasterIdleSize
            : m_DownloadType == DownloadType.MasterSeldom
            ? m_CurrentProgress + m_MasterSometimesSize + m_MasterMonthSize + m_MasterDailySize + m_MasterIdleSize + m_MasterCharSize
            : m_DownloadType == DownloadType.Trans
            ? m_CurrentProgress + m_MasterSometimesSize + m_MasterMonthSize + m_MasterDailySize + m_MasterIdleSize + m_MasterCharSize + m_MasterSeldomSize
            : m_DownloadType == DownloadType.AssetBundle
            ? MonoBehaviourSingleton<AssetBundleManager>.Instance.CurrentDownloadSize + m_MasterSometimesSize + m_MasterMonthSize + m_MasterDailySize + m_MasterIdleSize + m_MasterCharSize + m_MasterSeldomSize + m_TransSize
            : m_DownloadType == DownloadType.Local
            ? m_CurrentProgress
            : totalSize * singleSize;

        double maxProgress = totalSize;
        double perProgress = currentProgress / maxProgress;

        // For downloads, both numbers go through Conversion and are shown with two decimals and
        // units. Local shows bare counts plus a percentage, so 50 of 200 items gives "50/200
        // 25%".
        object[] current = Conversion(currentProgress),
                 max = Conversion(maxProgress);
        double convertedCurrent = m_DownloadType == DownloadType.Local ? currentProgress : (double)current[0];
        string convertedCurrentSizeType = m_DownloadType == DownloadType.Local ? string.Empty : (string)current[1];
        double convertedMax = m_DownloadType == DownloadType.Local ? maxProgress : (double)max[0];
        string convertedMaxSizeType = m_DownloadType == DownloadType.Local ? string.Format("    {0}%", (perProgress * 100).ToString("N0")) : (string)max[1];
        string convertedStringFormat = m_DownloadType == DownloadType.Local ? string.Empty : "N2";
        percentageText.text = string.Format("{0}/{1}", convertedCurrent.ToString(convertedStringFormat) + convertedCurrentSizeType, convertedMax.ToString(convertedStringFormat) + convertedMaxSizeType);

        // The bar is 1470 units wide at perProgress 1; its height stays at 35.
        maskRect.sizeDelta = new Vector2((float)perProgress * 1470f, 35f);
    }

    private void TitleAnimation() {
        // Both fades share this value. The mask fade drives it from 1 to 0, and the logo fade then
        // reads that 0 as its start.
        float alpha = 1;
        // The moves are joined to the one-second mask fade, so they all start together and that
        // section lasts m_Duration. After 0.25 s the temple and pillar swap to their wave objects;
        // after another 0.25 s the logo fades in over 0.25 s, and then auth starts.
        Sequence Anim = DOTween.Sequence();
        Anim.PrependCallback(() => {
            templeWave_Obj.SetActive(false);
            templeNormal_Obj.SetActive(true);
            pillarWave_Obj.SetActive(false);
            pillarNormal_Obj.SetActive(true);
        })
        .Append(DOTween.To(() => alpha, x => alpha = x, 0, 1).OnUpdate(() => { mask_Transform.SetAlpha(alpha); }))
        .Join(cloud_Rect.DOAnchorPosY(-78, m_Duration).SetEase(Ease.OutQuart))
        .Join(temple_Rect.DOAnchorPosY(375, m_Duration).SetEase(Ease.OutQuart))
        .Join(temple_Rect.DOScale(new Vector3(0.33f, 0.33f, 1), m_Duration).SetEase(Ease.OutQuart))
        .Join(torii_Rect.DOAnchorPosY(65.5f, m_Duration).SetEase(Ease.OutQuart))
        .Join(torii_Rect.DOScale(new Vector3(1f, 1f, 1), m_Duration).SetEase(Ease.OutQuart))
        .AppendInterval(0.25f).AppendCallback(() => {
            // Swaps from the still objects to the waving ones once the moves have finished.
            templeWave_Obj.SetActive(true);
            templeNormal_Obj.SetActive(false);
            pillarWave_Obj.SetActive(true);
            pillarNormal_Obj.SetActive(false);
        })
        .AppendInterval(0.25f).Append(DOTween.To(() => alpha, x => alpha = x, 1, 0.25f).OnUpdate(() => { logo_Transform.SetAlpha(alpha); }))
        .AppendCallback(() => {
              Galletec();
        });
    }

    /// <summary>
    /// Each tick adds a dot to creating_Text while count is under 3; the tick that finds 3 only
    /// resets count. The method reschedules itself every 0.25 s through a fresh sequence, and the
    /// m_IsCreated check at the top ends the loop after OnPlayer_Create.
    /// </summary>
    private void CreatingAnimation() {
        if (!m_IsCreated) {
            TextSequence = DOTween.Sequence();

            TextSequence.AppendCallback(() => {
                if (count < 3) {
                    count++;
                    creating_Text.text += ".";
                } else {
                    count = 0;
                }
            })
            .AppendInterval(0.25f).AppendCallback(()=> {
                CreatingAnimation();
            });
        }
    }

    /// <summary>
    /// count is the number of failed attempts so far; it is passed through as user data so that
    /// OnGalleTecAuth can read it back.
    /// </summary>
    private void Galletec(int count = 0) {
        MonoBehaviourSingleton<API>.Instance.GalleTecAuth("cht", OnGalleTecAuth, count);
    }

    private void OnGalleTecAuth(bool isSuccess, object userData) {
        int count = Utility.LoadInt(userData);
        if (isSuccess) {
            // Success hands the uid and token to GameAPI before the asset bundle version check, so
            // the requests that follow carry them.
            MonoBehaviourSingleton<GameManager>.Instance.SetIOSSwitchCallback();

            API.UserInfo userInfo = MonoBehaviourSingleton<API>.Instance.GetUserInfo();

            MonoBehaviourSingleton<GameAPI>.Instance.SetPlatformID(userInfo.uid);
            MonoBehaviourSingleton<GameAPI>.Instance.SetToken(userInfo.token);

            CheckABVersion();
        }
        else {
            // Each failure waits 2 s and retries with the raised count. The retries carry 1 to 4,
            // so there are five attempts in all before the restart message.
            count += 1;
            if (count < 5) {
                Sequence DT = DOTween.Sequence();
                DT.AppendInterval(2f)
                  .AppendCallback(() => { Galletec(count); });
            }
            else {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000121"), MessageType.RestartGame);
            }
        }
    }

    /// <summary>
    /// Master_Version and Server_List are set up before Execute is called, and OnServer_List
    /// handles the server reply. CheckSize and LoadLocalData_Pre later read the master version data
    /// fetched here.
    /// </summary>
    private void StartUp() {
        MonoBehaviourSingleton<GameAPI>.Instance.SetStart();

        MonoBehaviourSingleton<GameAPI>.Instance.Master_Version();
        MonoBehaviourSingleton<GameAPI>.Instance.Server_List(OnServer_List);

        MonoBehaviourSingleton<GameAPI>.Instance.Execute();
    }

    /// <summary>
    /// Only a successful reply moves on; the version it returns is stored with GameAPI and then
    /// read again by InitAssetBundleSettings.
    /// </summary>
    private void CheckABVersion() {
        MonoBehaviourSingleton<GameAPI>.Instance.Ab_Version(
            (bool isSuccess, int errorCode, object userData) => {
                if (isSuccess) {
                    MonoBehaviourSingleton<GameAPI>.Instance.SetAssetBundleVersion(
                        MonoBehaviourSingleton<GameAPI>.Instance.GetAb_Version().ab_version);

                    StartCoroutine(InitAssetBundleSettings());
                }
            });
    }

    /// <summary>
    /// Points the loader at the CDN and the version, then polls each frame until its asset list is
    /// downloaded. StartUp waits for this because LoadLocalData_Pre later reads that list through
    /// getAllData.
    /// </summary>
    private IEnumerator InitAssetBundleSettings()
    {
        int version = MonoBehaviourSingleton<GameAPI>.Instance.GetAb_Version().ab_version;
        AssetbundleLoader.setCDNUrl(CONST.CDN_DOWNLOAD_PATH);
        AssetbundleLoader.setDownloadAssetbundleVersion(version.ToString());
        yield return new WaitUntil(() =>
        {
            var result = true;
            return AssetbundleLoader.getInstance.IsListDownloaded == result;
        });
        StartUp();
    }

    /// <summary>
    /// Converts bytes using decimal units: above 1,000,000 to MB, otherwise to KB. So 2,500,000
    /// gives 2.5 " MB", and exactly 1,000,000 gives 1000 " KB". Returns the value, the unit suffix
    /// with its leading space, and the MB flag.
    /// </summary>
    private object[] Conversion(double size) {
        bool isMB = size / 1000000 > 1;
        size = isMB ? (double)size / 1000000 : (double)size / 1000;
        string sizeType = isMB ? " MB" : " KB";
        return new object[]{size, sizeType, isMB};
    }

    // Check
    private void CheckSize(MasterType _type, string _version, string _localVersion, string _name) {
        _version = _version.StringCheck() ? _version : _localVersion;
        string serverVersion = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Version().data_version.GetData(_name).version;
        MonoBehaviourSingleton<GameAPI>.Instance.SetVersion(_type, serverVersion);
        // The check runs again after the fallback, so a fallback that fails StringCheck still
        // forces a download.
        if (!_version.StringCheck() || !_version.Equals(serverVersion)) {
            UnityEngine.Events.UnityAction action = null;
            MonoBehaviourSingleton<GameManager>.Instance.SetIsMasterUpdate(_type,true);
            switch (_type) {
                case MasterType.Sometimes:
                    m_MasterSometimesSize = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Version().data_version.GetData(_name).size;
                    action = () => {
                        StartCoroutine(GetMasterDataSometimes(_version, serverVersion));
                    };
                    break;
                case MasterType.Month:
                    m_MasterMonthSize = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Version().data_version.GetData(_name).size;
                    action = () => {
                        StartCoroutine(GetMasterDataMonth(_version, serverVersion));
                    };
                    break;
                case MasterType.Idle:
                    m_MasterIdleSize = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Version().data_version.GetData(_name).size;
                    action = () => {
                        StartCoroutine(GetMasterDataIdle(_version, serverVersion));
                    };
                    break;
                case MasterType.Daily:
                    m_MasterDailySize = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Version().data_version.GetData(_name).size;
                    action = () => {
                        StartCoroutine(GetMasterDataDaily(_version, serverVersion));
                    };
                    break;
                case MasterType.Char:
                    m_MasterCharSize = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Version().data_version.GetData(_name).size;
                    action = () => {
                        StartCoroutine(GetMasterDataChar(_version, serverVersion));
                    };
                    break;
                case MasterType.Seldom:
                    m_MasterSeldomSize = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Version().data_version.GetData(_name).size;
                    action = () => {
                        StartCoroutine(GetMasterDataSeldom(_version, serverVersion));
                    };
                    break;
                case MasterType.Trans:
                    m_TransSize = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Version().data_version.GetData(_name).size;
                    action = () => {
                        StartCoroutine(GetTransData(_version, serverVersion));
                    };
                    break;
            }                         
            SetQueue(action);
        }
    }

    /// <summary>
    /// Sizes are zeroed and the queue cleared first, so a second call rebuilds both from scratch.
    /// Tables are checked, and so queued, in the order that Loading uses for its offsets.
    /// </summary>
    private void CheckTableSize() {
        m_TransSize = 0;
        m_MasterSometimesSize = 0;
        m_MasterMonthSize = 0;
        m_MasterDailySize = 0;
        m_MasterIdleSize = 0;
        m_MasterCharSize = 0;
        m_MasterSeldomSize = 0;

        ClearQueue();

        string masterVersionSometimes = ObscuredPrefs.GetString(CONST.MASTER_VERSION_SOMETIMES);
        CheckSize(MasterType.Sometimes, masterVersionSometimes,"1536918377","sometimes");

        string masterVersionMonth = ObscuredPrefs.GetString(CONST.MASTER_VERSION_MONTH);
        CheckSize(MasterType.Month, masterVersionMonth, "1536916646", "month");

        string masterVersionDaily = ObscuredPrefs.GetString(CONST.MASTER_VERSION_DAILY);
        CheckSize(MasterType.Daily, masterVersionDaily, "1536916596", "daily");

        string masterVersionIdle = ObscuredPrefs.GetString(CONST.MASTER_VERSION_IDLE);
        CheckSize(MasterType.Idle, masterVersionIdle, "1536916756","idle");

        string masterVersionChar = ObscuredPrefs.GetString(CONST.MASTER_VERSION_CHAR);
        CheckSize(MasterType.Char, masterVersionChar, "1536916681", "char");

        string masterVersionSeldom = ObscuredPrefs.GetString(CONST.MASTER_VERSION_SELDOM);
        CheckSize(MasterType.Seldom, masterVersionSeldom, "1536916781", "seldom");

        string transVersion = ObscuredPrefs.GetString(CONST.TRANS_VERSION);
        CheckSize(MasterType.Trans, transVersion, "1536935436", "trans");
    }

    // Get Master Data
    private IEnumerator GetMasterDataSometimes(string masterVersion, string serverMasterVersion) {
        StartProgress(DownloadType.MasterSometimes);

        yield return new WaitForSeconds(0.25f);

        masterVersion = serverMasterVersion;

        MonoBehaviourSingleton<GameAPI>.Instance.Master_Data_Sometimes(OnTableVersion,true, new object[] { CONST.MASTER_VERSION_SOMETIMES, masterVersion });
    }

    private IEnumerator GetMasterDataMonth(string masterVersion, string serverMasterVersion) {
        StartProgress(DownloadType.MasterMonth);

        yield return new WaitForSeconds(0.25f);

        masterVersion = serverMasterVersion;

        MonoBehaviourSingleton<GameAPI>.Instance.Master_Data_Month(OnTableVersion, true, new object[] { CONST.MASTER_VERSION_MONTH, masterVersion });
    }

    private IEnumerator GetMasterDataDaily(string masterVersion, string serverMasterVersion) {
        StartProgress(DownloadType.MasterDaily);

        yield return new WaitForSeconds(0.25f);

        masterVersion = serverMasterVersion;

        MonoBehaviourSingleton<GameAPI>.Instance.Master_Data_Daily(OnTableVersion, true, new object[] { CONST.MASTER_VERSION_DAILY, masterVersion });
    }

    private IEnumerator GetMasterDataIdle(string masterVersion, string serverMasterVersion) {
        StartProgress(DownloadType.MasterIdle);

        yield return new WaitForSeconds(0.25f);

        masterVersion = serverMasterVersion;

        MonoBehaviourSingleton<GameAPI>.Instance.Master_Data_Idle(OnTableVersion, true, new object[] { CONST.MASTER_VERSION_IDLE, masterVersion });
    }

    private IEnumerator GetMasterDataChar(string masterVersion, string serverMasterVersion) {
        StartProgress(DownloadType.MasterChar);

        yield return new WaitForSeconds(0.25f);

        masterVersion = serverMasterVersion;

        MonoBehaviourSingleton<GameAPI>.Instance.Master_Data_Char(OnTableVersion, true, new object[] { CONST.MASTER_VERSION_CHAR, masterVersion });
    }

    private IEnumerator GetMasterDataSeldom(string masterVersion, string serverMasterVersion) {
        StartProgress(DownloadType.MasterSeldom);

        yield return new WaitForSeconds(0.25f);

        masterVersion = serverMasterVersion;

        MonoBehaviourSingleton<GameAPI>.Instance.Master_Data_Seldom(OnTableVersion, true, new object[] { CONST.MASTER_VERSION_SELDOM, masterVersion });
    }

    private IEnumerator GetTransData(string transVersion, string serverTransVersion) {
        StartProgress(DownloadType.Trans);

        yield return new WaitForSeconds(0.25f);

        // The trans stage also raises GameManager's trans update flag before it downloads.
        MonoBehaviourSingleton<GameManager>.Instance.SetIsTransUpdate(true);

        transVersion = serverTransVersion;

        MonoBehaviourSingleton<GameAPI>.Instance.Trans_Data(OnTableVersion, true, new object[] { CONST.TRANS_VERSION, transVersion });
    }

    /// <summary>
    /// Writes data[1] under the key data[0], then starts the next queued action; only a success
    /// moves the queue on.
    /// </summary>
    private void OnTableVersion(bool isSuccess, int errorCode, object userData) {
        if (isSuccess) {
            object[] data = (object[])userData;
            string checkName = Utility.LoadString(data[0]);
            string version = Utility.LoadString(data[1]);
            ObscuredPrefs.SetString(checkName, version);

            StartCoroutine(NextQueue());
        }
    }

    private IEnumerator LoadLocalData_Pre() {
        assetLoading_Text.text = Localization.GetString("015000064");

        // When system_guard is set, the scan runs without the progress bar.
        if (!MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Version().system_guard) {
            StartProgress(DownloadType.Local);
        }

        yield return new WaitForSeconds(0.25f);
        List<AlmeFen.Data> tempData = AssetbundleLoader.getInstance.getAllData();
        // The total is one step for the table check plus one per asset, matching the
        // UpdateProgress calls; 250 assets give a total of 251.
        SetProgress(0, 1 + tempData.Count);

        m_AssetSize = 0;

        yield return null;
        CheckTableSize();
        UpdateProgress();

        yield return null;

        int counter = 0;
        for (int i = 0; i < tempData.Count; i++) {
            // Each asset not found locally is passed to AssetBundleManager.LoadAsset, and its size
            // is added to the download total.
            if (!AlmeFen.Manager.Exists(tempData[i]))
            {
                MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadAsset(tempData[i].path + tempData[i].file + "." + tempData[i].ext, true);
                m_AssetSize += tempData[i].size;
            }
            UpdateProgress();
            counter++;
            // Yields one frame per 100 assets so a long list doesn't stall the frame; with 250
            // assets it yields after the 100th and the 200th.
            if (counter >= 100) {
                counter = 0;
                yield return null;
            }
        }

        yield return null;

        // Later logins skip the scan and go straight to CheckAssetBundle.
        m_AssetChecked = true;

        StopProgress();

        CheckAssetBundle();
    }

    private void StartProgress(DownloadType _type) {
        m_DownloadType = _type;
        m_IsUpdating = true;
    }

    private void StopProgress() {
        m_IsUpdating = false;
    }

    /// <summary>
    /// Used for the Local stage, where progress counts items rather than bytes.
    /// </summary>
    private void SetProgress(double current, double total) {
        m_CurrentProgress = current;
        m_TotalProgress = total;
    }

    private void UpdateProgress() {
        m_CurrentProgress += 1;
    }

    /// <summary>
    /// Offers the combined download, or goes straight on when there is nothing to fetch.
    /// </summary>
    private void CheckAssetBundle() {
        loading_Text.gameObject.SetActive(false);
        assetLoading_Text.text = Localization.GetString("015000090");

        var target = m_MasterSometimesSize + m_MasterMonthSize + m_MasterDailySize + m_MasterIdleSize + m_MasterCharSize + m_MasterSeldomSize + m_TransSize;
        // Drops the item count left here by the local scan.
        m_CurrentProgress = 0;
        if (m_AssetSize > 0 || target > 0) {
            object[] total = Conversion(m_AssetSize + target);
            string title = Localization.GetString("016000012");
            // The message shows the combined size; for example, 3,000,000 bytes of assets plus
            // 2,500,000 of tables reads "5.50 MB".
            string msg = Localization.GetString("015000089", ((double)total[0]).ToString("N2") + (string)total[1]);
            // Accept: the asset preload is queued behind the table downloads already queued by
            // CheckTableSize, so bundles download last. NextQueue starts the chain, and the
            // preload's completion calls NextQueue again, which finds the queue empty and finishes
            // through OnAssetLoaded.
            UnityEngine.Events.UnityAction LeftBtnCallback = () => {
                buttons_Obj.SetActive(false);
                if (m_AssetSize > 0) {
                    UnityEngine.Events.UnityAction action = () => {
                        StartProgress(DownloadType.AssetBundle);
                        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() => {
                            StartCoroutine(NextQueue());
                        },false, true, m_AssetSize);
                    };
                    SetQueue(action);
                }
                StartCoroutine(NextQueue());
            };
            // Decline: shows the title buttons again and re-enables the touch button. A later tap
            // logs in again and, because m_AssetChecked is set, comes back to this prompt without
            // rescanning.
            UnityEngine.Events.UnityAction RightBtnCallback = () => {
                buttons_Obj.SetActive(true);
                m_CanClick = true;
                info_Obj.SetActive(true);
            };

            MonoBehaviourSingleton<PanelManager>.Instance.ShowAssetMessage(title, msg, LeftBtnCallback, RightBtnCallback);
        }
        else {
            OnAssetLoaded();
        }
    }

    // Login
    private void DoLogin() {
        // The chosen server's entry supplies the API URL and the chat app id; both are set before
        // Login is sent.
        MonoBehaviourSingleton<API>.Instance.SetToolListInfo(MonoBehaviourSingleton<GameAPI>.Instance.PlatformID, m_TargetServer);
        MonoBehaviourSingleton<GameAPI>.Instance.SetURL(MonoBehaviourSingleton<GameAPI>.Instance.GetServer_List().server_list_data.GetData(m_TargetServer).api_url);
        MonoBehaviourSingleton<ChatManager>.Instance.SetAppID(MonoBehaviourSingleton<GameAPI>.Instance.GetServer_List().server_list_data.GetData(m_TargetServer).photon_app_id);
        MonoBehaviourSingleton<GameAPI>.Instance.Login(m_TargetServer, OnLogin);
    }

    /// <summary>
    /// Final step of the title flow: hides the server panel, stops the bar and loads
    /// "LoadingTable".
    /// </summary>
    private void OnAssetLoaded() {
        info_Obj.SetActive(false);
        StopProgress();
        MonoBehaviourSingleton<GameManager>.Instance.LoadScenes("LoadingTable");
    }

    private void SetServerInfo() {
        creating_Text.text = Localization.GetString("015000060");
        loading_Text.gameObject.SetActive(false);
        loading_Obj.SetActive(false);
        info_Obj.SetActive(true);

        // Takes the first key enumerated from the last-login data. If nothing there passes
        // StringCheck, it uses the first server in the list, so the list needs at least one entry
        // for First to succeed.
        string lastLoginServer = string.Empty;
        foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetServer_List().server_last_login.data_Dict.Keys) {
            lastLoginServer = key;
            break;
        }
        if (!lastLoginServer.StringCheck()) {
            lastLoginServer = MonoBehaviourSingleton<GameAPI>.Instance.GetServer_List().server_list_data.data_Dict.Keys.First();
        }
        string checkName = MonoBehaviourSingleton<GameAPI>.Instance.GetServer_List().server_list_data.GetData(lastLoginServer).server_name;

        m_TargetServer = lastLoginServer;

        Text serverText = Utility.GetComponent<Text>(info_Obj, "Server_Button/Texts/Server_Text"),
             touchText = Utility.GetComponent<Text>(info_Obj, "Server_Button/Texts/Touch_Text"),
             newsText = Utility.GetComponent<Text>(buttons_Obj, "News_Button/News_Text"),
             accountText = Utility.GetComponent<Text>(buttons_Obj, "Account_Button/Account_Text"),
             clearText = Utility.GetComponent<Text>(clearSaveButton_Obj, "ClearSave_Text");

        serverText.text = lastLoginServer + " " + Localization.GetString(checkName);
        touchText.text = Localization.GetString("017000010");
        newsText.text = Localization.GetString("017000012");
        accountText.text = Localization.GetString("017000013");
        clearText.text = Localization.GetString("017000064");
        // From here, a tap on the touch area starts DoLogin.
        EventListener.Get(touchButton_Obj).onClick = OnClick;

        buttons_Obj.SetActive(true);
    }

    /// <summary>
    /// The next DoLogin uses _pickServerNum, and the name is shown as passed rather than being
    /// looked up and localized.
    /// </summary>
    public void UpdateServerInfo(string _pickServerNum, string _pickServerName) {
        Text serverText = Utility.GetComponent<Text>(info_Obj, "Server_Button/Texts/Server_Text");

        serverText.text = _pickServerNum + " " + _pickServerName;
        m_TargetServer = _pickServerNum;
    }

    /// <summary>
    /// Only a successful reply fills in the server panel.
    /// </summary>
    private void OnServer_List(bool isSuccess, int errorCode, object userData) {
        if (isSuccess) {
            SetServerInfo();
        }
    }

    /// <summary>
    /// Stores the login session, then runs the local scan on the first login or goes straight to
    /// the download prompt after that.
    /// </summary>
    private void PlayPrologue() {
        APIClass.Login login = MonoBehaviourSingleton<GameAPI>.Instance.GetLogin();
        MonoBehaviourSingleton<GameAPI>.Instance.SetSession(login.session);

        if (m_AssetChecked) {
            CheckAssetBundle();
        }
        else {
            StartCoroutine(LoadLocalData_Pre());
        }
    }

    private void OnLogin(bool isSuccess, int errorCode, object userData) {
        if (isSuccess) {
            MonoBehaviourSingleton<DataManager>.Instance.NowLoginServerId = m_TargetServer;
            PlayPrologue();
        }
        else if (errorCode == 601) {//new ac
			// Shows the creating panel, starts the dot loop and requests a new character; the
			// result comes back through OnPlayer_Create.
			creating_Obj.transform.DOScale(Vector3.one, 0.25f);
            CreatingAnimation();

            API.EventLog("ROLE_CREATE", "0");
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Create(m_TargetServer, OnPlayer_Create);
        }
    }

    /// <summary>
    /// On success, logs in again through OnLogin and hides the creating panel; setting m_IsCreated
    /// stops CreatingAnimation at its next tick.
    /// </summary>
    private void OnPlayer_Create(bool isSuccess, int errorCode, object userData) {
        if (isSuccess) {
            API.UserInfo userInfo = MonoBehaviourSingleton<API>.Instance.GetUserInfo();
            MonoBehaviourSingleton<API>.Instance.SetToolListInfo(userInfo.uid, m_TargetServer);

            API.EventLog("ROLE_CREATE", "2");

            MonoBehaviourSingleton<GameAPI>.Instance.Login(m_TargetServer, OnLogin);
            creating_Obj.transform.DOScale(Vector3.zero, 0.25f);
            m_IsCreated = true;
        }
    }

    /// <summary>
    /// A completed switch or binding shows a restart-required message chosen by the type string,
    /// and any other type leaves msg empty. A failure shows a plain confirm message.
    /// </summary>
    private void OnAccountSwitchAndBind(bool isSuccess, object userData) {
        API.SwitchAndBindInfo switchAndBindInfo = MonoBehaviourSingleton<API>.Instance.GetSwitchAndBindInfo();

        if (isSuccess) {
            string msg = string.Empty;
            switch (switchAndBindInfo.type) {
                case "Switch":
                    msg = "015000048";
                    break;
                case "Binding":
                    msg = "015000061";
                    break;
            }
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(msg), MessageType.RestartGame);
        }
        else {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000049"), MessageType.Confirm);
        }
    }

    private void OnClick(GameObject obj) {
        // Only the touch button is gated by m_CanClick; the other buttons respond to every tap.
        if (obj == touchButton_Obj && m_CanClick) {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_sh_ga04");
            info_Obj.SetActive(false);
            m_CanClick = false;
            buttons_Obj.SetActive(false);
            DoLogin();
        }
        else if (obj == serverButton_Obj) {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_ca");
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.ChoiceServer);
        }
        else if (obj == newsButton_Obj) {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.News);
        }
        else if (obj == accountButton_Obj) {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<API>.Instance.AccountSwitchAndBind(OnAccountSwitchAndBind);
        }

        else if (obj == clearSaveButton_Obj) {
            // On confirm, wipes every ObscuredPrefs key, including the stored table versions and
            // audio switches, clears GameAPI and reloads the "GalleTecLogo" scene. null is passed
            // as the cancel action.
            UnityEngine.Events.UnityAction action = () => {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
                ObscuredPrefs.DeleteAll();
                MonoBehaviourSingleton<GameAPI>.Instance.Clear();
                SceneManager.LoadSceneAsync("GalleTecLogo");
            };
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000122"), action, null);
        }
    }

    private void ClearQueue() {
        m_QueueInfo.Clear();
    }

    /// <summary>
    /// Actions run in the order they are queued.
    /// </summary>
    private void SetQueue(UnityEngine.Events.UnityAction _action) {
        m_QueueInfo.Enqueue(new QueueInfo(_action));
    }

    /// <summary>
    /// Waits a frame before running the next action, so it doesn't run inside the callback that
    /// finished the previous one. When the queue is empty, it stops the bar and moves on through
    /// OnAssetLoaded; both the last table download and the asset preload end up here.
    /// </summary>
    private IEnumerator NextQueue() {
        yield return null;

        if (m_QueueInfo.Count > 0) {
            m_CurrentQueueInfo = m_QueueInfo.Dequeue();
            m_CurrentQueueInfo.action();
        }
        else {
            StopProgress();
            OnAssetLoaded();
        }
    }
}
