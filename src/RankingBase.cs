using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ranking service the screens talk to; this default is what runs when the ranking is off: not
/// enabled, no network, nothing sent. An implementation overrides the calls and raises the results
/// through the notice methods, which the screens hear on the static events.
/// </summary>
public class RankingBase : MonoBehaviour
{
	public static event Action<bool, string> onUploadScoreEvent;
	public static event Action<List<RankInfo>> onGetMyRankListEvent;
	public static event Action<List<RankInfo>> onGetGlobalRankListEvent;
	public static event Action<List<CompetitionPrizeInfo>> onGetPrizeListEvent;
	public static event Action<int> onApplyPrizeEvent;

	public virtual void init()
	{
		Debug.Log("ranking off");
	}

	public virtual bool isEnabled()
	{
		return false;
	}

	public virtual bool isNoNetwork()
	{
		return true;
	}

	public virtual bool isCompetitionStarting()
	{
		return false;
	}

	public virtual void uploadScore(int score, string antiCheating, string nickname)
	{
	}

	public virtual void getMyRank()
	{
	}

	public virtual void getGobalRank()
	{
	}

	public virtual void getPrizeList()
	{
	}

	public virtual void challenge()
	{
	}

	public virtual bool getChallengeStatus()
	{
		return false;
	}

	public virtual void applyforPrize(int competitionId, string phoneNum)
	{
	}

	public virtual string getCompetitionInfo()
	{
		return null;
	}

	public virtual void popupBox(string title, string msg)
	{
	}

	protected void noticeUploadScoreResult(bool result, string msg)
	{
		if (onUploadScoreEvent != null)
		{
			onUploadScoreEvent(result, msg);
		}
	}

	protected void noticeGetMyRankListResult(List<RankInfo> rankInfoList)
	{
		if (onGetMyRankListEvent != null)
		{
			onGetMyRankListEvent(rankInfoList);
		}
	}

	protected void noticeGetGlobalRankListResult(List<RankInfo> rankInfoList)
	{
		if (onGetGlobalRankListEvent != null)
		{
			onGetGlobalRankListEvent(rankInfoList);
		}
	}

	protected void noticeGetPrizeListResult(List<CompetitionPrizeInfo> prizeInfoList)
	{
		if (onGetPrizeListEvent != null)
		{
			onGetPrizeListEvent(prizeInfoList);
		}
	}

	protected void noticeApplyPrizeResult(int result)
	{
		if (onApplyPrizeEvent != null)
		{
			onApplyPrizeEvent(result);
		}
	}
}
