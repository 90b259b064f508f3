using UnityEngine;

/// <summary>
/// The start: it does what the scene files would. Added to an empty scene, it creates the objects
/// that live through the whole game (the SDK receivers, the popups, the ranking, the twist gesture
/// recognizer), inits the platform SDKs, and builds each level's objects when the level loads.
/// </summary>
public class GameStart : MonoBehaviour
{
	public const string START_PAGE_LEVEL = "StartPage";
	public const string CAMP_LEVEL = "Rfo_chi_camp";
	public const string END_STAGE_LEVEL = "EndStage";

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		new GameObject("UnicomVACPluginMsgManager").AddComponent<UnicomVACPluginMsgManager>();
		new GameObject("LoginDialogMsgHandler").AddComponent<LoginDialogMsgHandler>();
		new GameObject("Unity360PluginMsgManager").AddComponent<Unity360PluginMsgManager>();
		new GameObject("Unity360GameCenterPluginMsgManager").AddComponent<Unity360GameCenterPluginMsgManager>();
		new GameObject("GUIPopup").AddComponent<GUIPopupStateHandler>();
		new GameObject("GameConnectionEvent").AddComponent<GameConnectionEvent>();
		GameObject twist = new GameObject("FingerGesturesTwistController");
		DontDestroyOnLoad(twist);
		twist.AddComponent<TwistController>();
		if (GameConfig.EnablePriroNorRanking)
		{
			new GameObject("PriroNorPluginMsgManager").AddComponent<PriroNorPluginMsgManager>();
		}
		RankingBase ranking = RankingManager.Instance.Ranking;
		if (GameConfig.EnablePriroNorRanking)
		{
			PriroNorPlugin.init("PriroNorPluginMsgManager");
		}
		UnicomVACPlugin.init();
		buildLevel(START_PAGE_LEVEL);
	}

	void OnLevelWasLoaded(int level)
	{
		buildLevel(Application.loadedLevelName);
	}

	/// <summary>The level's GUI object: the GUI, the level's event handler and its overlays.</summary>
	void buildLevel(string levelName)
	{
		GameObject gui = new GameObject("GUI");
		gui.AddComponent<GUIMain>();
		switch (levelName)
		{
		case START_PAGE_LEVEL:
			gui.AddComponent<GUIStartPageEventHandler>();
			gui.AddComponent<GUIPopupSettingStateHandler>();
			break;
		case CAMP_LEVEL:
			gui.AddComponent<GUIMainEventHandler>();
			gui.AddComponent<GUITutorStateHandler>();
			gui.AddComponent<GUIPopupCardStateHandler>();
			gui.AddComponent<GUIPopupSettingStateHandler>();
			gui.AddComponent<GUIPopupSortStateHandler>();
			break;
		case END_STAGE_LEVEL:
			gui.AddComponent<GUIEndStageEventHandler>();
			gui.AddComponent<GUITutorStateHandler>();
			gui.AddComponent<GUIPopupCardStateHandler>();
			break;
		case GUILoadindPageEventHandler.LEVEL_NAME:
			gui.AddComponent<GUILoadindPageEventHandler>();
			break;
		default:
			Debug.Log("level " + levelName + ": nothing of it is part of this code");
			// The battle of the stage being played is not part of this code: its level ends the
			// stage at once.
			if (Inventory.mainInstance != null && Inventory.mainInstance.battleStageInfo != null && Inventory.mainInstance.battleStageInfo.levelName == levelName)
			{
				Application.LoadLevel(END_STAGE_LEVEL);
			}
			break;
		}
	}
}
