using UnityEngine;

/// <summary>
/// State: the end of a stage, the characters' levels gained.
/// </summary>
public class GUIEndStageUpLevelStateHandler : GUIStateHandler
{
	/// <summary>Leaves the end of the stage for the level the stage returns to.</summary>
	public static void back()
	{
		string level = Inventory.mainInstance.battleEndLevelName;
		Application.LoadLevel(string.IsNullOrEmpty(level) ? GameStart.CAMP_LEVEL : level);
	}
}
