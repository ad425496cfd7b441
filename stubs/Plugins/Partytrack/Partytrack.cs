// Stand-in for the Partytrack (Adways) tracking SDK: no network; each call is logged and recorded; not Partytrack's code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Tracking calls: recorded in Events and written with Debug.Log when LogCalls is on.</summary>
public static class Partytrack
{
    public static readonly List<string> Events = new List<string>();
    public static bool LogCalls = true;

    public static void sendEvent(int eventId) { Record("sendEvent:" + eventId); }
    public static void sendPayment(string itemName, int itemNum, string currency, double itemPrice)
    {
        Record("sendPayment:" + itemName + "," + itemNum + "," + currency + "," + itemPrice.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    static void Record(string e)
    {
        lock (Events) Events.Add(e);
        if (LogCalls) Debug.Log("[Partytrack] " + e);
    }
}
