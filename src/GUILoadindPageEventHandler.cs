using System.Collections;
using UnityEngine;

/// <summary>
/// The loading page level, shown between two levels: it loads the level asked for (and a stage's
/// wave on top of it).
/// </summary>
public class GUILoadindPageEventHandler : GUIStateHandler
{
	public const string LEVEL_NAME = "LoadingPage";
	static string _levelName;
	static string _waveName;

	public static void helpLoadCampLevel(string levelName)
	{
		helpLoadZhengTaoLevel(levelName, null);
	}

	public static void helpLoadZhengTaoLevel(string levelName, string waveName)
	{
		_levelName = levelName;
		_waveName = waveName;
		Application.LoadLevel(LEVEL_NAME);
	}

	void Start()
	{
		StartCoroutine(load());
	}

	IEnumerator load()
	{
		yield return 0;
		Application.LoadLevel(_levelName);
		if (!string.IsNullOrEmpty(_waveName))
		{
			Application.LoadLevelAdditive(_waveName);
		}
	}
}
