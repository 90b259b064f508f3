/// <summary>
/// The names of the events the game logs to analytics.
/// </summary>
public class SceneManager
{
	public enum LogEventEnum
	{
		START_STAGE,
		COMPOUND_ITEM,
		DRAW_PRIZE,
		BUY_ITEMMALL,
	}
}
