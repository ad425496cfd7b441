using UnityEngine;

public class AndroidClipboardHepler
{
    private static AndroidJavaClass unityPlayer;
    private static AndroidJavaClass customActivity;
    private static AndroidJavaObject currentActivity;

    static AndroidClipboardHepler()
    {
        unityPlayer = new UnityEngine.AndroidJavaClass("frigatebird.net.torvaria.UnityPlayer");
        currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
    }


    public static int GetVersion()
    {
        string osver = UnityEngine.iPhoneSettings.systemVersion;
        int vers = int.Parse(osver.Split('.')[0]);
        return vers;
    }

    public static void SetClipBoard(string stringText)
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        int ver = GetVersion();
        if (ver < 3)
        {
            AndroidJavaObject objClass = currentActivity.Call<AndroidJavaObject>("getSystemService", new object[] { "clipboard" });
            objClass.Call("setText", new object[] { stringText });
            currentActivity.Dispose();
            unityPlayer.Dispose();
        }
        else
        {
            return;
        }
    }
}
