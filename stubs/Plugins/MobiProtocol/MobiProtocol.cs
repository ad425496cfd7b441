// Stand-in for the Mobi publisher login SDK (MobiProtocol): no Mobi service; the tester check answers "not a tester" unless a test sets an id; not Mobi's code.
using System.Collections.Generic;
using UnityEngine;

public static class MobiProtocol
{
    /// <summary>Answer of a request: (bool isTester, int errorCode, string testerId).</summary>
    public delegate void ResponseDelegate(params object[] _params);

    /// <summary>Error code given when the device is not a registered tester (there is no Mobi service here).</summary>
    public const int ErrorNotTester = -1;
    /// <summary>Test switch: when set, IsTester answers (true, 0, TestTesterId). Nothing in the game or its config sets it.</summary>
    public static string TestTesterId;
    public static readonly List<string> Calls = new List<string>();

    public static void IsTester(ResponseDelegate callback)
    {
        Calls.Add("IsTester");
        bool tester = !string.IsNullOrEmpty(TestTesterId);
        Debug.Log("[MobiProtocol] IsTester -> " + tester);
        if (callback == null) return;
        if (tester) callback(true, 0, TestTesterId);
        else callback(false, ErrorNotTester, null);
    }
}
