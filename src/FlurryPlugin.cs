/*
 * Sends one named analytics event through the Android FlurryAgent class, after copying every
 * string pair of the dictionary into a Java HashMap that is passed along as the event's
 * parameters.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static wrapper of the Flurry analytics SDK.
/// </summary>
public class FlurryPlugin
{
	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		using (AndroidJavaClass cls = new AndroidJavaClass("com.flurry.android.FlurryAgent"))
		{
			AndroidJavaObject map = new AndroidJavaObject("java.util.HashMap");
			foreach (KeyValuePair<string, string> pair in parameters)
			{
				map.Call("put", pair.Key, pair.Value);
			}
			cls.CallStatic("logEvent", eventName, map);
		}
	}
}
