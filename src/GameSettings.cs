/*
 * Keeps one GameSettings object as a lazily created singleton. Instance returns the cached object;
 * otherwise Load tries Resources.Load of "GameSettingsFile" and, if that finds nothing, Create
 * makes a fresh in-memory instance. Either result is cached, so the lookup happens once. URL picks
 * an address from a fixed four-entry list by Index.
 */
using System;
using UnityEngine;

public class GameSettings : ScriptableObject

{
    #region serverList
    private static readonly string SERVER_1 = "http://203.0.113.78";
    private static readonly string SERVER_2 = "http://203.0.113.80";
    private static readonly string SERVER_3 = "https://ios3.example";
    private static readonly string SERVER_4 = "https://login.example";
    #endregion

    [HideInInspector]
    public string ID;

    private readonly string[] serverList = new string[]
    {
            SERVER_1,
            SERVER_2,
            SERVER_3,
            SERVER_4
    };

    [HideInInspector]
    public string URL => serverList[Index];

    [HideInInspector]
    public bool WizardDone;
    [HideInInspector]
    public int Index;
    [HideInInspector]
    public bool DisableTutorial;


    private static GameSettings instance;
  
    public static GameSettings Instance
    {
        get
        {
            if (instance != null)
            {
                return instance;
            }

            instance = GameSettings.Load();
            return instance;
        }
    }

    public static GameSettings Load()
    {
        GameSettings go = (GameSettings)Resources.Load("GameSettingsFile", typeof(GameSettings));
        if (go != null)
        {
            return go;
        }

        GameSettings instance = GameSettings.Create();
        return instance;
    }

    /// <summary>
    /// The created instance is not saved as an asset, so its field values live only in memory.
    /// </summary>
    private static GameSettings Create()
    {
        GameSettings data = (GameSettings)ScriptableObject.CreateInstance("GameSettings");
        return data;
    }
}
