/*
 * Forwards the game center's friend-rank callback to a static event. It also parses that
 * callback's JSON reply into GameCenter360FriendRank entries, which it appends to a list the
 * caller supplies.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Receiver of the 360 game center's callbacks.
/// </summary>
public class Unity360GameCenterPluginMsgManager : PluginMsgManager<Unity360GameCenterPluginMsgManager>
{
	public delegate void OnCallBackDelegate(string param);

	public static event OnCallBackDelegate onGetGameFriendRankEvent;

	private void OnGetGameFriendRank(string param)
	{
		if (onGetGameFriendRankEvent != null)
		{
			onGetGameFriendRankEvent(param);
		}
	}

	/// <summary>Reads the friends' ranks of a reply {"data":[{"qid","nick","rank","score","avatar"}, ...]}
	/// into the list.</summary>
	public static void parseGetGameFriendRankJson(string param, List<GameCenter360FriendRank> friendRankList)
	{
		JSONObject data = new JSONObject(param).GetField("data");
		// When data is null, the list is left unchanged.
		if (data == null)
		{
			return;
		}
		foreach (JSONObject rank in data.list)
		{
			GameCenter360FriendRank friendRank = new GameCenter360FriendRank();
			// Each field is read through str, so rank and score stay text for the caller to
			// convert.
			friendRank.qid = rank.GetField("qid").str;
			friendRank.nick = rank.GetField("nick").str;
			friendRank.rank = rank.GetField("rank").str;
			friendRank.score = rank.GetField("score").str;
			friendRank.avatar = rank.GetField("avatar").str;
			friendRankList.Add(friendRank);
		}
	}
}
