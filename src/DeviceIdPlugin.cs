using UnityEngine;

/// <summary>
/// Static wrapper of the device id SDK.
/// </summary>
public class DeviceIdPlugin
{
	const string CLASS_NAME = "com.albelix.unitydeviceid.UnityDeviceId";

	public static void init()
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				using (AndroidJavaClass cls = new AndroidJavaClass(CLASS_NAME))
				{
					cls.CallStatic("init", jo);
				}
			}
		}
	}

	/// <summary>Null when the device gives none.</summary>
	public static string getDeviceId()
	{
		using (AndroidJavaClass cls = new AndroidJavaClass(CLASS_NAME))
		{
			return cls.CallStatic<string>("getDeviceId");
		}
	}
}
