/*
 * Keeps log text in memory, split by category, only in debug builds, and copies one category or
 * all of them into the public LogStr for display.
 */
using UnityEngine;

public class DebugLog  : SingletonBase<DebugLog>
{
    public enum Type
    {
        All,
        Error,
        DebugLog,
        Exception,
        Warning
    }


    /// <summary>
    /// Holds the result of the last SetLog call; appending text does not update it.
    /// </summary>
    public string LogStr = string.Empty;
    string Progress = string.Empty;

    string OldPerStr = string.Empty;
    string mStrAll = string.Empty;
    string mStrError = string.Empty;
    string mStrDebugLog = string.Empty;
    string mStrException = string.Empty;
    string mStrWarning = string.Empty;
    /// <summary>
    /// Appends to the same buffer as the Type.DebugLog case below.
    /// </summary>
    public void DebugLogPlus(string text)
    {
        if(false == Debug.isDebugBuild)
            return;
        mStrDebugLog += text + "\n";
    }

    public void DebugLogPlus(string text, Type type)
    {
        if(false == Debug.isDebugBuild)
            return;

        string allString = text + "\n";

        // Each text gets a trailing newline; Type.All matches no case, so text passed with it is
        // dropped.
        switch(type)
        {
            case Type.Error:
            {
                mStrError = mStrError + (text + "\n");
                break;
            }
            case Type.DebugLog:
            {
                mStrDebugLog = mStrDebugLog + (text + "\n");
                break;
            }
            case Type.Exception:
            {
                mStrException = mStrException + (text + "\n");
                break;
            }
            case Type.Warning:
            {
                mStrWarning = mStrWarning + (text + "\n");
                break;
            }

        }
    }

    public void SetLog(Type type)
    {
        if(false == Debug.isDebugBuild)
            return;

        switch(type)
        {
            case Type.All:
            {
                // All joins the buffers in the fixed order Error, DebugLog, Exception, Warning.
                LogStr = mStrError + mStrDebugLog + mStrException + mStrWarning;
                break;
            }
            case Type.Error:
            {
                LogStr = mStrError;
                break;
            }
            case Type.DebugLog:
            {
                LogStr = mStrDebugLog;             
                break;
            }
            case Type.Exception:
            {
                LogStr = mStrException;
                break;
            }
            case Type.Warning:
            {
                LogStr = mStrWarning;
                // Only the Warning selection is also written to the Unity console.
                Debug.Log(LogStr);
                break;
            }
        }
    }
}
