/*
 * Runs the startup sequence on the logo screen. It sets the SDK language from the device locale,
 * then waits 1.2 seconds. It then loads translation data and six kinds of master data before
 * switching to the OpeningMovie scene. The loads run as a chain through a queue of actions: each
 * queued step ends by calling NextQueue, which starts the next one. Bundled encrypted resources
 * are used unless a different saved version exists, in which case data saved in ObscuredPrefs is
 * used. A failed load stops the chain and shows a restart message.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using static ElneRo.ApiGenerator;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using ElneRo;
using UnityEngine.Events;

public class Logo : MonoBehaviour
{
    private GameObject cover_Obj;
    private CLASS.QueueInfo m_CurrentQueueInfo;
    /// <summary>
    /// Holds the pending startup steps in the order they were enqueued; one step is removed for
    /// each NextQueue call.
    /// </summary>
    private Queue<CLASS.QueueInfo> m_QueueInfo = new Queue<CLASS.QueueInfo>();

    private void Awake()
    {
    }

    private void SetQueue(UnityAction action)
    {
        m_QueueInfo.Enqueue(new CLASS.QueueInfo(action, null));
    }
    /// <summary>
    /// Runs only one step. A step that never calls NextQueue again halts the chain, and calling
    /// this on an empty queue does nothing.
    /// </summary>
    private void NextQueue()
    {
        if (m_QueueInfo.Count <= 0)
            return;
        m_CurrentQueueInfo = m_QueueInfo.Dequeue();
        m_CurrentQueueInfo.action();
    }

    private void Start()
    {
        // Stays 1 when the locale matches no case; ja-JP shares code 3 with en-US.
        int locale = 1;
        switch(API.Instance.GetLocale())
        {
            case "zh-TW": locale = 1; break;
            case "zh-CN": locale = 2; break;
            case "en-US": locale = 3; break;
            case "ko-KR": locale = 4; break;
            case "ja-JP": locale = 3; break;
        }
        API.Instance.Init(false);
        API.Instance.SetSDKLanguage(locale);
        API.Instance.ClearLocalNotification();
        CheckTransData();
    }

    /// <summary>
    /// Stores one kind of master data in GameManager and then advances the queue. A missing saved
    /// version, or one equal to localVersion, means the bundled copy is current, so the decrypted
    /// resource under Data/Master/name/localVersion is used. Otherwise the saved copy for that type
    /// is used, and only if it is non-empty. With shouldLoad the data is also loaded, and the queue
    /// advances only once that load succeeds.
    /// </summary>
    private void CheckMasterData(string version, string name, string localVersion, MasterType type, bool shouldLoad = false)
    {
        // A type is flagged as updated here only when it is not loaded in this call.
        GameManager.Instance.SetIsMasterUpdate(type, !shouldLoad);
        if(!Utility.StringCheck(version) || version.Equals(localVersion))
        {
            version = localVersion;
            TextAsset masterData = Resources.Load(string.Format("Data/Master/{0}/{1}", name, localVersion), typeof(TextAsset)) as TextAsset;
            string newData = GameAPI.Instance.AESDecrypt(masterData.text);
            GameManager.Instance.SetMasterData(type, newData);
        }
        else
        {
            string data = string.Empty;
            switch(type)
            {
                case MasterType.Sometimes: data = ObscuredPrefs.GetString(CONST.MASTER_DATA_SOMETIMES); break;
                case MasterType.Month: data = ObscuredPrefs.GetString(CONST.MASTER_DATA_MONTH); break;
                case MasterType.Idle: data = ObscuredPrefs.GetString(CONST.MASTER_DATA_IDLE); break;
                case MasterType.Daily: data = ObscuredPrefs.GetString(CONST.MASTER_DATA_DAILY); break;
                case MasterType.Char: data = ObscuredPrefs.GetString(CONST.MASTER_DATA_CHAR); break;
                case MasterType.Seldom: data = ObscuredPrefs.GetString(CONST.MASTER_DATA_SELDOM); break;
            }
            if(Utility.StringCheck(data))
                GameManager.Instance.SetMasterData(type, data);
        }
        if (shouldLoad)
        {
            // On failure the stored data for this type is reset, and the chain stops behind a
            // restart message instead of advancing.
            GameManager.Instance.LoadMasterData(type, GameManager.Instance.GetMasterData(type), (isSuccess) =>
            {
                if (!isSuccess)
                {
                    GameManager.Instance.ResetMasterData(type);
                    PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("040000010"), MessageType.RestartGame);
                }
                else
                {
                    NextQueue();
                }
            });
        }
        else
        {
            NextQueue();
        }
    }

    /// <summary>
    /// Builds and starts the startup chain. The translation load is the first asynchronous step,
    /// and its success callback makes the first NextQueue call.
    /// </summary>
    private void CheckTransData()
    {
        // 버전 체크
        string transVersion = ObscuredPrefs.GetString(CONST.TRANS_VERSION, string.Empty);
        string transData = ObscuredPrefs.GetString(CONST.TRANS_DATA, string.Empty);
        Sequence seq = DOTween.Sequence();
        // Everything in this callback runs after the 1.2 second interval. The queue is filled
        // before the translation load starts, so its callback has steps to run.
        seq.AppendInterval(1.2f).AppendCallback(() =>
        {
            // Master Data 로드
            GameManager.Instance.Init();
            string masterVersionSometimes = ObscuredPrefs.GetString(CONST.MASTER_VERSION_SOMETIMES, string.Empty);
            // Each saved version is read now and captured by its lambda. Only this type is loaded
            // immediately (shouldLoad true); the other five are only stored.
            SetQueue(() => CheckMasterData(masterVersionSometimes, "master_data_sometimes", "1536918377", MasterType.Sometimes, true));

            string masterVersionMonth = ObscuredPrefs.GetString(CONST.MASTER_VERSION_MONTH, string.Empty);
            SetQueue(() => CheckMasterData(masterVersionMonth, "master_data_month", "1536916646", MasterType.Month, false));

            string masterVersionIdle = ObscuredPrefs.GetString(CONST.MASTER_VERSION_IDLE, string.Empty);
            SetQueue(() => CheckMasterData(masterVersionIdle, "master_data_idle", "1536916756", MasterType.Idle, false));

            string masterVersionDaily = ObscuredPrefs.GetString(CONST.MASTER_VERSION_DAILY, string.Empty);
            SetQueue(() => CheckMasterData(masterVersionDaily, "master_data_daily", "1536916596", MasterType.Daily, false));

            string masterVersionChar = ObscuredPrefs.GetString(CONST.MASTER_VERSION_CHAR, string.Empty);
            SetQueue(() => CheckMasterData(masterVersionChar, "master_data_char", "1536916681", MasterType.Char, false));

            string masterVersionSeldom = ObscuredPrefs.GetString(CONST.MASTER_VERSION_SELDOM, string.Empty);
            // The scene change enqueued next is the final step, reached only after all six
            // master-data checks have advanced the queue.
            SetQueue(() => CheckMasterData(masterVersionSeldom, "master_data_seldom", "1536916781", MasterType.Seldom, false));

            // 트랜스 데이터 
            SetQueue(() => SceneManager.LoadScene("OpeningMovie"));
            // The bundled translation file is used when either saved value is empty or the saved
            // version matches the bundled one. Otherwise the saved text is passed on as is,
            // without decrypting.
            if (!Utility.StringCheck(transData) || !Utility.StringCheck(transVersion) || transVersion.Equals("1536935436"))
            {
                TextAsset transDataAsset = Resources.Load(string.Format("Data/Trans/trans_data/{0}", "1536935436"), typeof(TextAsset)) as TextAsset;
                string newData = GameAPI.Instance.AESDecrypt(transDataAsset.text);
                GameManager.Instance.SetTransData(newData);
            }
            else
            {
                GameManager.Instance.SetTransData(transData);
            }
            GameAPI.Instance.LoadTrans_Data(GameManager.Instance.TransData, (isSuccess) =>
            {
                if (!isSuccess)
                {
                    // Clearing both keys makes the next launch fall back to the bundled
                    // translation file.
                    ObscuredPrefs.DeleteKey(CONST.TRANS_VERSION);
                    ObscuredPrefs.DeleteKey(CONST.TRANS_DATA);
                    PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("040000010"), MessageType.RestartGame);
                }
                else
                {
                    NextQueue();
                }
            });
        });
    }
}
