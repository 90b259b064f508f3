using UnityEngine;

/// <summary>
/// Static wrapper of the TalkingData analytics SDK.
/// </summary>
public class TalkingDataPlugin
{
	public static void buyItemMall(int buildTarget, int itemmallId, float payRMB, int addGoldcoin, string payMethod)
	{
		using (AndroidJavaClass cls = new AndroidJavaClass("com.tendcloud.tenddata.TalkingDataGA"))
		{
			cls.CallStatic("onChargeSuccess", buildTarget + "_" + itemmallId, (double)payRMB, addGoldcoin, payMethod);
		}
	}
}
