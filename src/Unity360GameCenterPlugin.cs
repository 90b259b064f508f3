using UnityEngine;

/// <summary>
/// Static wrapper of the 360 game center SDK; its answers reach Unity360GameCenterPluginMsgManager.
/// </summary>
public class Unity360GameCenterPlugin
{
	public static void getGameFriendRank(int type, int start, int count, int orderType)
	{
		using (AndroidJavaClass cls = new AndroidJavaClass("com.albelix.unity360.Unity360GameCenter"))
		{
			cls.CallStatic("getGameFriendRank", "Unity360GameCenterPluginMsgManager", type, start, count, orderType);
		}
	}
}
