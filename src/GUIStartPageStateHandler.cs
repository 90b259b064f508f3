/// <summary>
/// The start page: its button opens the login screen.
/// </summary>
public class GUIStartPageStateHandler : GUIStateHandler
{
	public override string getName()
	{
		return "StartPage";
	}

	public override bool onButtonPressed(GUIMain.GUIComponentGroup componentGroup, int listItemIndex, GUIMain.GUIComponent component)
	{
		if (component._name == "btnStart")
		{
			GUIStartPageEventHandler.Instance.updateState(attachComponentTo<GUILoginStateHandler>(gameObject));
			return true;
		}
		return false;
	}
}
