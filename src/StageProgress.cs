/// <summary>
/// How the player has done in one stage.
/// </summary>
public class StageProgress
{
	public int stageId;
	public int playCount;
	public int winCount;
	public int bestClearTime;
}
