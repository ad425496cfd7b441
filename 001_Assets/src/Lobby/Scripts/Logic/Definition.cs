/*
 * Reads and writes the system clipboard through the non-public static GUIUtility.systemCopyBuffer
 * property, which is found by reflection on first use and cached in m_systemCopyBufferProperty. If
 * the lookup finds nothing, every clipBoard access throws. Because the property is static,
 * GetValue and SetValue take a null target.
 */
using System;
using System.Reflection;

public class ClipboardHelper
{
    static PropertyInfo m_systemCopyBufferProperty = null;
    private static PropertyInfo GetSystemCopyBufferProperty()
    {
        if (m_systemCopyBufferProperty == null)
        {
            Type T = typeof(UnityEngine.GUIUtility);
            m_systemCopyBufferProperty = T.GetProperty("systemCopyBuffer", BindingFlags.Static | BindingFlags.NonPublic);
            if (m_systemCopyBufferProperty == null)
                throw new Exception("Can't access internal member 'GUIUtility.systemCopyBuffer' it may have been removed / renamed");
        }

        return m_systemCopyBufferProperty;
    }

    public static string clipBoard
    {
        get
        {
            PropertyInfo pi = GetSystemCopyBufferProperty();

            return pi.GetValue(null, null) as string;
        }
        set
        {
            PropertyInfo pi = GetSystemCopyBufferProperty();

            pi.SetValue(null, value, null);
        }
    }
}
