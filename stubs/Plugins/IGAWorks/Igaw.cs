// Stand-in for the IGAWorks (Adbrix) analytics bridge Igaw: no network; each call is logged and recorded; not IGAWorks' code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Analytics calls: recorded in Events ("Method:arg") and written with Debug.Log when LogCalls is on.</summary>
public static class Igaw
{
    public static readonly List<string> Events = new List<string>();
    public static bool LogCalls = true;
    public static bool InSession { get; private set; }
    public static string UserId { get; private set; }

    public static void Init() { Record("Init", null); }
    public static void StartSession() { InSession = true; Record("StartSession", null); }
    public static void EndSession() { InSession = false; Record("EndSession", null); }
    public static void SetUserId(string userId) { UserId = userId; Record("SetUserId", userId); }
    public static void FirstTime(string activity) { Record("FirstTime", activity); }
    public static void Retention(string activity) { Record("Retention", activity); }
    public static void Buy(string product) { Record("Buy", product); }
    public static void FirstClearStage(int stageId) { Record("FirstClearStage", stageId.ToString()); }
    public static void FirstTeamLevel(int level) { Record("FirstTeamLevel", level.ToString()); }

    static void Record(string method, string arg)
    {
        string e = arg == null ? method : method + ":" + arg;
        lock (Events) Events.Add(e);
        if (LogCalls) Debug.Log("[Igaw] " + e);
    }
}
