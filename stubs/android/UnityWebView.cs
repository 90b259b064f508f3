// Stand-in for the Java class com.albelix.unitywebview.UnityWebView (the web page dialog): nothing is
// rendered; it records the page, its post parameters and the handler of the last call, and logs them.
using System.Linq;
using android.app;
using UnityEngine;

namespace com.albelix.unitywebview
{
    public class UnityWebView
    {
        public static string lastUrl;
        public static java.util.HashMap lastParameters;
        public static string lastMsgHandler;

        public static void showDialog(Activity activity, string url, java.util.HashMap parameters, string msgHandler)
        {
            lastUrl = url;
            lastParameters = parameters;
            lastMsgHandler = msgHandler;
            string post = string.Join("&", parameters.entries.Select(e => e.Key + "=" + e.Value));
            Debug.Log("web view: " + url + " post " + post + " handler " + msgHandler);
        }
    }
}
