/*
 * Static logging calls that write to Unity's console and then pass the message and its level to
 * InstantiateMessage on a single Logger component. That component is created on first use on a
 * GameObject named ___LOGGER___. fileName, _path and TempPath build a log path in the system temp
 * folder, named with the application version.
 */
using System;
using System.IO;
using UnityEngine;

public sealed class Logger : MonoBehaviour
{
    public enum LoggerType { ERROR, INFO, WARNING, EXCEPTION  }
    public static bool LogToFile = true;
    private static Logger inst;

    private bool LoggerEditor = true;

    private static Logger _instance
    {
        get
        {
            // Unity's overloaded == counts a destroyed Logger as null, so a new GameObject takes
            // its place.
            if (Logger.inst == null)
                Logger.inst = new GameObject("___LOGGER___").AddComponent<Logger>();
            Logger.inst.name = "___LOGGER___";
            return Logger.inst;
        }
    }

    private static string fileName
    {
        get
        {
            // For example version 1.2 gives bramevex_log_1.2.txt.
            return "bramevex_log_" + Application.version + ".txt";
        }
    }


    private static string _path
    {
        get
        {
            // GetTempPath ends with a directory separator, so plain concatenation forms a valid
            // path.
            return Path.GetTempPath() + fileName;
        }
    }

    public static string TempPath
    {
        get
        {
            return _path;
        }
    }

    #region Log

    public static void Log(object message)
    {
        // Reading _instance creates the logger if needed, so the first log call adds a GameObject
        // to the current scene. This has to happen on Unity's main thread.
        if (_instance)
        {
            Debug.Log(message);
            _instance.InstantiateMessage(message, LoggerType.INFO);
        }      
    }

    public static void LogException(Exception exception)
    {
        if (_instance)
        {
            Debug.LogException(exception);
            // Only Message is passed on; the full exception with its stack trace goes only to the
            // console.
            _instance.InstantiateMessage(exception.Message, LoggerType.EXCEPTION);
        }
        
    }

    public static void LogError(object message)
    {
        if (_instance)
        {
            Debug.LogError(message);
            _instance.InstantiateMessage(message, LoggerType.ERROR);        
        }
    }

    public static void LogWarning(object message)
    {
        if (_instance)
        {
            Debug.LogWarning(message);
            _instance.InstantiateMessage(message, LoggerType.WARNING);
        }
    }

    private void InstantiateMessage(object message, LoggerType loggerType)
    {
        string _type = string.Empty;

        // Picks the text prefix for the level. A value outside the enum keeps the empty string.
        switch (loggerType)
        {
            case LoggerType.INFO:
                _type = "INFO :: ";
                break;
            case LoggerType.ERROR:
                _type = "ERROR :: ";
                break;
            case LoggerType.WARNING:
                _type = "WARNING :: ";
                break;
            case LoggerType.EXCEPTION:
                _type = "EXCEPTION :: ";
                break;
        }

        if(LoggerEditor)
        {
        }
    }
    #endregion



}
