// Stand-in for the game's Android bridge plug-in (AndroidPlugin: activity, store billing callbacks, "Hug" promotion) and its store product codes (PurchaseCode): no Android, no store; calls are recorded, nothing is ever paid; not the plug-in's code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// No store is behind it: nothing the game calls can make a purchase paid (the game's crystal shop only says it cannot buy).
/// </summary>
public class AndroidPlugin
{
    static AndroidPlugin s_Instance;
    public static AndroidPlugin getInstance() { return s_Instance ?? (s_Instance = new AndroidPlugin()); }

    public readonly List<string> Calls = new List<string>();
    public AndroidJavaObject Activity { get; private set; }
    public string CallbackObject { get; private set; }
    public string CallbackMethod { get; private set; }
    public string FailMethod { get; private set; }

    public void initActivity(AndroidJavaObject activity) { Activity = activity; Record("initActivity"); }
    /// <summary>The store answers by SendMessage to the named GameObject: methodName on success, failMethodName (if given) on failure.</summary>
    public void InitPurchaseCallback(string gameObjectName, string methodName, string failMethodName)
    {
        CallbackObject = gameObjectName; CallbackMethod = methodName; FailMethod = failMethodName;
        Record("InitPurchaseCallback:" + gameObjectName + "." + methodName);
    }
    /// <summary>Opens the publisher's promotion popup on a device; nothing to show here.</summary>
    public void startWithHug() { Record("startWithHug"); }

    void Record(string call) { Calls.Add(call); Debug.Log("[AndroidPlugin] " + call); }
}

/// <summary>The store's product ids of the crystal packs.</summary>
public class PurchaseCode
{
    static PurchaseCode s_Instance;
    public static PurchaseCode getInstance() { return s_Instance ?? (s_Instance = new PurchaseCode()); }

    public string crystal_500 = "crystal_500";
    public string crystal_1100 = "crystal_1100";
    public string crystal_3300 = "crystal_3300";
    public string crystal_7200 = "crystal_7200";
    public string crystal_12000 = "crystal_12000";
}
