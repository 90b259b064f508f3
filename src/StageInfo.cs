using UnityEngine;

/// <summary>
/// One stage of the stage table; an engine object, as the stages were assets.
/// </summary>
public class StageInfo : Object
{
	public int stageId;
	public int stageNameId;
	public int chapterNameId;
	public int hardMode;
	public int reqStageId;
	public int reqEnergy;
	public int rewardCash;
	public int replayRewardCash;
	public string levelName;
	public string battleWaveName;
	public Texture2D mapTexture;
	public int[] winBossNameIds;
	public RewardItemRec[] rewardRandomItems;
}
