using UnityEngine;

/// <summary>
/// Project log entry; forwards to UnityEngine.Debug.
/// </summary>
public static class Debuger
{
    public static void Log(object message)
    {
        Debug.Log(message);
    }

    public static void LogWarning(object message)
    {
        Debug.LogWarning(message);
    }
}
