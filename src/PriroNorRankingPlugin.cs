/*
 * Wraps an Android Java ranking plugin through one cached AndroidJavaObject, following the same
 * pattern as the other plugin wrapper. init fetches and caches the instance and must be called
 * before anything else. Void methods just forward their arguments and return nothing to the
 * caller. Before init, query methods return fallbacks that differ by method: null for competition
 * info, false for challenge status, -1 for user status and an empty string for the nickname.
 */
using System;
using UnityEngine;

public class PriroNorRankingPlugin
{
	protected static AndroidJavaObject _pluginObject = null;

	public static void init(string channelNum, string msgHandler)
	{
		if (_pluginObject == null)
		{
			using (AndroidJavaClass cls = new AndroidJavaClass("com.albelix.unityledou.UnityPriroNorRankingPlugin"))
			{
				_pluginObject = cls.CallStatic<AndroidJavaObject>("instance");
			}
		}
		if (_pluginObject != null) {
			_pluginObject.Call("init", channelNum, msgHandler, 0);
		}
	}

	/// <summary>
	/// Returns null rather than an empty string when not initialized, unlike getUserNickName, so
	/// callers need a null check.
	/// </summary>
	public static string getCompetitionInfo()
	{
		if (_pluginObject != null) 
		{
			return _pluginObject.Call<string>("getCompetitionInfo");
		}
		return null;
	}
	
	public static void popupBox(string title, string msg)
	{
		if (_pluginObject != null) 
		{
			_pluginObject.Call("popupBox", title, msg);
		}
	}
	
	public static void challenge()
	{
		if (_pluginObject != null) 
		{
			_pluginObject.Call("challenge");
		}
	}

	/// <summary>
	/// Collapses the Java integer into a bool: only 1 maps to true, so 0, 2 or -1 all give false.
	/// An uninitialized plugin also gives false, so it can't be told apart from a real non-1
	/// status.
	/// </summary>
	public static bool getChallengeStatus() {
		if (_pluginObject != null) 
		{
			int challengeStatus = _pluginObject.Call<int>("getChallengeStatus");
			if (challengeStatus == 1)
			{
				return true;
			}
			return false;
		}
		return false;
	}
	
	/// <summary>
	/// -1 is this method's own result when the plugin is not initialized.
	/// </summary>
	public static int getUserStatus() {
		if (_pluginObject != null)
		{
			return _pluginObject.Call<int>("getUserStatus");
		}
		return -1;
	}
	
	public static string getUserNickName() {
		if (_pluginObject != null)
		{
			return _pluginObject.Call<string>("getUserNickName");
		}
		return String.Empty;
	}
		
	/// <summary>
	/// The score is passed as an int alongside the three strings in this order, which must match
	/// the Java method's parameters.
	/// </summary>
	public static void uploadScore(string channelNum, string nickname, string antiCheating, int score) {
		if (_pluginObject != null) 
		{
			_pluginObject.Call("uploadScore", channelNum, nickname, antiCheating, score);
		}
	}
	
	/// <summary>
	/// The result isn't returned here, because the call is void on the C# side.
	/// </summary>
	public static void getCompetitionMyRank(string channelNum) {
		if (_pluginObject != null) 
		{
			_pluginObject.Call("getCompetitionMyRank", channelNum);
		}
	}
	
	public static void getCompetitionGlobalRank(string channelNum) {
		if (_pluginObject != null) 
		{
			_pluginObject.Call("getCompetitionGlobalRank", channelNum);
		}
	}
	
	public static void getPrizeInfoList(string channelNum, int competitionId, int limit) {
		if (_pluginObject != null) 
		{
			_pluginObject.Call("getPrizeInfoList", channelNum, competitionId, limit);
		}
	}

    /// <summary>
    /// Passes the phone number straight through to Java without any checks on this side.
    /// </summary>
    public static void applyforPrize(string channelNum, int competitionId, string phoneNum) {
		if (_pluginObject != null) 
		{
			_pluginObject.Call("applyforPrize", channelNum, competitionId, phoneNum);
		}
	}
	
	public static void getRuleByCompetitionId(string channelNum, int competitionId) {
		if (_pluginObject != null) 
		{
			_pluginObject.Call("getRuleByCompetitionId", channelNum, competitionId);
		}
	}
}
