/*
 * Copies a string to the Android system clipboard through Java interop. On first use of the class,
 * the static constructor reads the static currentActivity field from the Java class named there.
 * SetClipBoard asks that activity for its clipboard service and calls setText on it. It does
 * nothing on other platforms, and GetVersion reads the device API level that gates the call.
 */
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
        using (AndroidJavaClass version = new AndroidJavaClass("android.os.Build$VERSION"))
        {
            return version.GetStatic<int>("SDK_INT");
        }
    }

    public static void SetClipBoard(string stringText)
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        int ver = GetVersion();
        // Build.VERSION.SDK_INT is at least 1 on any Android device, so this branch runs whenever
        // the platform check above passes.
        if (ver > 0)
        {
            AndroidJavaObject objClass = currentActivity.Call<AndroidJavaObject>("getSystemService", new object[] { "clipboard" });
            objClass.Call("setText", new object[] { stringText });
            // Only the clipboard reference is disposed here; the activity reference is kept in the
            // static field for the life of the class.
            objClass.Dispose();
        }
        else
        {
            return;
        }
    }
}
