using UnityEngine;

/// <summary>
/// Static wrapper of the platform SDK: init answers initOK to the receiver object, and then the
/// channel id is known.
/// </summary>
public class PriroNorPlugin
{
	const string CLASS_NAME = "com.albelix.unityledou.UnityPriroNorPlatform";

	public static void init(string msgHandler)
	{
		using (AndroidJavaClass cls = new AndroidJavaClass(CLASS_NAME))
		{
			cls.CallStatic("init", msgHandler);
		}
	}

	public static string getChannelId()
	{
		using (AndroidJavaClass cls = new AndroidJavaClass(CLASS_NAME))
		{
			return cls.CallStatic<string>("getChannelId");
		}
	}
}
