/*
 * The static constructor runs load on first use of any member, so every field is set before it is
 * read, and load can be called again to reread the resource. A value line is key=value; lines
 * starting with '#' or with no key before '=' are ignored, and a repeated key keeps its last
 * value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The build's flags and identifiers, read from the settings resource Resources/GameConfig.txt
/// (key=value lines) that a user can change before a run; what it leaves out keeps the defaults of
/// this offline Android build.
/// </summary>
public class GameConfig
{
	public enum TextResGroupEnum
	{
		Popup,
		Extra,
		Item,
		Char,
		Stage,
		Attribute,
		Rare,
		WeaponType,
		ItemType,
		Tutor,
	}

	public enum BuildTarget
	{
		ANDROID,
		PRIRONOR_CNMOBILE,
		PRIRONOR_UNICOM,
		PRIRONOR_TELECOM,
	}

	public static bool OnlineMode;
	public static bool DebugMode;
	public static bool CopyRightMode;
	public static bool EnableLogoDisplay;
	public static bool ENABLE_360_LOGO;
	public static bool ENABLE_360_LOGIN;
	public static bool ENABLE_360_GAMECENTER;
	public static bool EnableAlvoRoOpeningPage;
	public static bool ENABLE_QUICK_LOGIN;
	public static bool EnableAllyBacking;
	public static bool EnableBackgroundMusic;
	public static bool EnableSoundEffect;
	public static bool EnableFlurry;
	public static bool EnableTalkingData;
	public static bool EnableLoadingScene;
	public static bool EnablePriroNorRanking;
	public static BuildTarget GameBuildTarget;
	public static int GameServerID;
	/// <summary>A discuss link for each server id; null where a server has none.</summary>
	public static string[] DiscussLink;
	static Dictionary<string, string> _productIdentifiers;

	static GameConfig()
	{
		load();
	}

	/// <summary>Reads the settings resource again.</summary>
	public static void load()
	{
		Dictionary<string, string> settings = new Dictionary<string, string>();
		TextAsset asset = Resources.Load<TextAsset>("GameConfig");
		if (asset != null)
		{
			foreach (string line in asset.text.Split('\n'))
			{
				int eq = line.IndexOf('=');
				if (eq > 0 && !line.TrimStart().StartsWith("#"))
				{
					settings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
				}
			}
		}
		// Only the exact text "true" turns a flag on; "True" or "1" turns it off, and only a
		// missing key keeps the default.
		Func<string, bool, bool> flag = (key, defaultValue) => settings.ContainsKey(key) ? settings[key] == "true" : defaultValue;
		OnlineMode = flag("OnlineMode", false);
		DebugMode = flag("DebugMode", false);
		CopyRightMode = flag("CopyRightMode", false);
		EnableLogoDisplay = flag("EnableLogoDisplay", true);
		ENABLE_360_LOGO = flag("ENABLE_360_LOGO", false);
		ENABLE_360_LOGIN = flag("ENABLE_360_LOGIN", false);
		ENABLE_360_GAMECENTER = flag("ENABLE_360_GAMECENTER", false);
		EnableAlvoRoOpeningPage = flag("EnableAlvoRoOpeningPage", false);
		ENABLE_QUICK_LOGIN = flag("ENABLE_QUICK_LOGIN", true);
		EnableAllyBacking = flag("EnableAllyBacking", false);
		EnableBackgroundMusic = flag("EnableBackgroundMusic", true);
		EnableSoundEffect = flag("EnableSoundEffect", true);
		EnableFlurry = flag("EnableFlurry", false);
		EnableTalkingData = flag("EnableTalkingData", false);
		EnableLoadingScene = flag("EnableLoadingScene", false);
		EnablePriroNorRanking = flag("EnablePriroNorRanking", false);
		// The target name must match a member exactly, or Enum.Parse throws and the load fails.
		GameBuildTarget = settings.ContainsKey("GameBuildTarget")
			? (BuildTarget)Enum.Parse(typeof(BuildTarget), settings["GameBuildTarget"]) : BuildTarget.PRIRONOR_UNICOM;
		GameServerID = settings.ContainsKey("GameServerID") ? int.Parse(settings["GameServerID"]) : 0;
		string links = settings.ContainsKey("DiscussLink") ? settings["DiscussLink"] : string.Empty;
		// The list is split at '|', with empty entries becoming null: "a||b" gives a, null, b, and
		// a missing key gives a single null.
		DiscussLink = Array.ConvertAll(links.Split('|'), link => link.Length > 0 ? link : null);
		_productIdentifiers = new Dictionary<string, string>();
		foreach (string key in new[] { "GOLDCOIN150", "GOLDCOIN300", "GOLDCOIN500" })
		{
			// A product without a setting gets a lower-case default, such as
			// "com.game.goldcoin150" for GOLDCOIN150.
			_productIdentifiers[key] = settings.ContainsKey(key) ? settings[key] : "com.game." + key.ToLower();
		}
	}

	public static string GOLDCOIN150_IDENTIFIER()
	{
		return _productIdentifiers["GOLDCOIN150"];
	}

	public static string GOLDCOIN300_IDENTIFIER()
	{
		return _productIdentifiers["GOLDCOIN300"];
	}

	public static string GOLDCOIN500_IDENTIFIER()
	{
		return _productIdentifiers["GOLDCOIN500"];
	}
}
