/// <summary>
/// The tab menu of the raising screens (group "qiangFaMenuBtn").
/// </summary>
public class GUIQiangFaMenuHandler : GUIStateHandler
{
	public enum Mode
	{
		QiangFa,
		Compound,
	}

	public Mode _mode;

	public void changeMode(Mode mode)
	{
		_mode = mode;
	}
}
