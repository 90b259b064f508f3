// Stand-in for the Java class com.unity3d.player.UnityPlayer (and android.app.Activity): the
// current activity, and UnitySendMessage, which delivers a callback to the named object's scripts
// on the main loop's next frame.
using UnityEngine;

namespace android.app
{
    public class Activity { }
}

namespace com.unity3d.player
{
    public class UnityPlayer
    {
        public static readonly android.app.Activity currentActivity = new android.app.Activity();

        public static void UnitySendMessage(string objectName, string methodName, string param)
        {
            EngineLoop.Post(() =>
            {
                GameObject go = GameObject.Find(objectName);
                if (go != null) go.SendMessage(methodName, param);
                else Debug.LogWarning("UnitySendMessage: no object " + objectName);
            });
        }
    }
}
