using UnityEngine;

/// <summary>
/// Social Networks.
/// </summary>
public class SocialNetworks
{
    public static AndroidJavaClass pluginClass;
    public static AndroidJavaObject jObject;

    /// <summary>
    /// Shares the URL.
    /// </summary>
    /// <param name='title'>
    /// Title.share score
    /// </param>
    /// <param name='url'>
    /// URL.
    /// </param>
    public static void ShareURL(string title, string url)
    {
        // Needs this Java class in the Android build.
        pluginClass = new AndroidJavaClass("com.myplugin.test.ShareClass"); //<-- Name of package
        jObject = pluginClass.CallStatic<AndroidJavaObject>("instance");
        // Title and URL are sent as one text on two lines.
        jObject.Call("ShareOnClick", title + "\n" + url);

    }
}
