/// <summary>
/// The settings popup.
/// </summary>
public class GUIPopupSettingStateHandler : GUISingleStateHandler<GUIPopupSettingStateHandler>
{
	public enum Mode
	{
		ALL,
		SOUND_ONLY,
	}


	public void display(Mode mode)
	{
	}
}
