/*
 * Opens a web dialog through a Java helper class, passing the current Unity activity, a URL, POST
 * parameters converted to a java.util.HashMap, and the name of a message handler. convertToMap
 * builds the HashMap through raw JNI: it looks up put once, then calls it for each pair with newly
 * created Java strings, reusing one argument array. The using blocks release the activity, the
 * class references and the map after the static call returns.
 */
using System;
using UnityEngine;

public class WebViewPlugin
{
    #region Static Method

    public static void showDialog(string url, System.Collections.Generic.Dictionary<string, string> postParameters, string msgHandler) {
        using ( AndroidJavaClass jWebView = new AndroidJavaClass ("com.albelix.unitywebview.UnityWebView") )
        {
            using( AndroidJavaClass jUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer") )
            {
                using( AndroidJavaObject jo = jUnityPlayer.GetStatic<AndroidJavaObject>( "currentActivity" ) )
                {
                    // A null dictionary still yields an empty HashMap, so the Java call always
                    // receives a map.
                    using( AndroidJavaObject map = convertToMap(postParameters) )
                    {
                        jWebView.CallStatic ("showDialog", new System.Object[] {
                            jo,
                            url,
                            map,
                            msgHandler
                        });
                    }
                }
            }
        }
    }

    //将Dictionary转为HashMap的过程
    private static AndroidJavaObject convertToMap(System.Collections.Generic.Dictionary<string, string> parameters)
    {
        AndroidJavaObject map = new AndroidJavaObject("java.util.HashMap");//创建一个新的java对象，即map对象
        if(parameters == null)
            return map;

        // The method ID for put(Object, Object) is looked up once and reused for every pair rather
        // than resolved on each call.
        IntPtr putMethod = AndroidJNIHelper.GetMethodID(map.GetRawClass(), "put", "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");

        // Reuse this vector to minize GC pressure
        object[] args = new object[2];
        foreach (System.Collections.Generic.KeyValuePair<string, string> pair in parameters)
        {
            using( AndroidJavaObject k = new AndroidJavaObject("java.lang.String", pair.Key))
            {
                using( AndroidJavaObject v = new AndroidJavaObject("java.lang.String", pair.Value))
                {
                    args[0] = k;
                    args[1] = v;
                    // The key and value wrappers are disposed right after put; the map keeps its
                    // own Java references to the strings, so the entries remain.
                    AndroidJNI.CallObjectMethod(map.GetRawObject(), putMethod, AndroidJNIHelper.CreateJNIArgArray(args));
                }
            }
        }
        
        // The caller owns the returned map and must dispose it, as showDialog does with using.
        return map;
    }

    #endregion
}
