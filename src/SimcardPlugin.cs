/*
 * Static queries to an Android Java helper class through Unity's JNI bridge; three return a
 * boolean and one returns a string. Each method repeats the same steps: it fetches the current
 * activity from UnityPlayer, opens the helper class and calls one static method with the activity
 * as its only argument. Nothing is cached, so every call redoes these lookups.
 */
using UnityEngine;

public class SimcardPlugin
{
    public static bool isCMCard()
    {
        // The nested using blocks dispose all three Java references even though the result is
        // returned from the innermost block.
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            // currentActivity is read as a static field of the player class, which exists only
            // when running inside a Unity Android player.
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                using (AndroidJavaClass jSimCard = new AndroidJavaClass ("com.albelix.unitysimcard.UnitySimCard"))
                {
                    return jSimCard.CallStatic<bool>("isCMCard", new object[] {jo});
                }
            }
        }
    }
    public static bool isUnicomCard()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                using (AndroidJavaClass jSimCard = new AndroidJavaClass ("com.albelix.unitysimcard.UnitySimCard"))
                {
                    return jSimCard.CallStatic<bool>("isUnicomCard", new object[] {jo});
                }
            }
        }
    }
    public static bool isTelecomCard()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                using (AndroidJavaClass jSimCard = new AndroidJavaClass ("com.albelix.unitysimcard.UnitySimCard"))
                {
                    return jSimCard.CallStatic<bool>("isTelecomCard", new object[] {jo});
                }
            }
        }
    }
    public static string getIMSI()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                using (AndroidJavaClass jSimCard = new AndroidJavaClass ("com.albelix.unitysimcard.UnitySimCard"))
                {
                    // The steps match the boolean queries, but the result is read back as a Java
                    // string and converted to a C# string.
                    return jSimCard.CallStatic<string>("getIMSI", new object[] {jo});
                }
            }
        }
    }
}
