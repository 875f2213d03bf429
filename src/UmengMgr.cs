/*
 * Analytics calls only write their event to the Unity log, while GameCenterMgr hands scores to
 * Unity's Social API and logs whether the report succeeded.
 */
using UnityEngine;

/// <summary>
/// Analytics events. No analytics service here, so each event is logged.
/// </summary>
public class UmengMgr
{
    public static void StartLevel(string level)
    {
        Debug.Log("Umeng.StartLevel: " + level);
    }

    public static void FinishLevel(string level)
    {
        Debug.Log("Umeng.FinishLevel: " + level);
    }

    public static void FailedLevel(string level)
    {
        Debug.Log("Umeng.FailedLevel: " + level);
    }

    public static void OnEvent(string name, string label)
    {
        Debug.Log("Umeng.OnEvent: " + name + " " + label);
    }
}

public class GameCenterMgr
{
    public static void ReportScore(long score, string boardId)
    {
        // The result arrives later in the callback, which captures score and boardId for its
        // message.
        Social.ReportScore(score, boardId, delegate(bool success)
        {
            Debug.Log("GameCenterMgr.ReportScore " + score + " to " + boardId + ": " + (success ? "reported" : "failed"));
        });
    }
}
