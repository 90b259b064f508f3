/// <summary>
/// Starts a stage, with an ally's backing ("0": none).
/// </summary>
public class GameStartStageCmd : GameConnectionCmd
{
	public int _stageInfoId;
	public string _backingPlayerId;
}
