/*
 * Keeps one log router alive across scene loads. After Init subscribes OnLog to
 * Application.logMessageReceived, each Unity log message is sent to a handler chosen by its
 * LogType. In the exception case, the message and stack trace go to GameAPI's System_Error_Report.
 * Nothing is routed until Init is called.
 */
using ElneRo;
using UnityEngine;

public class LogRouterManager : MonoBehaviourSingleton<LogRouterManager>
{
    protected override void OnAwake()
    {
        // Keeping the object across scene loads keeps the log subscription active for the whole
        // session.
        DontDestroyOnLoad(gameObject);
    }

    public void Init()
    {
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {      
        // LogType values not listed here fall through the switch and are ignored.
        switch (type)
        {
            case LogType.Assert:
                LogAssertion(condition, stackTrace);
                break;
            case LogType.Error:
                LogError(condition, stackTrace);
                break;
            case LogType.Exception:
                LogException(condition, stackTrace);
                break;
            case LogType.Warning:
                LogWarning(condition, stackTrace);
                break;
            case LogType.Log:
                LogMessage(condition, stackTrace);
                break;
        }
    }

    void LogAssertion(string condition, string stackTrace)
    {
    }

    void LogException(string condition, string stackTrace)
    {
        MonoBehaviourSingleton<GameAPI>.Instance.System_Error_Report(condition, stackTrace);
    }

    void LogError(string condition, string stackTrace)
    {
    }

    void LogWarning(string condition, string stackTrace)
    {
    }

    void LogMessage(string condition, string stackTrace)
    {
    }
}
