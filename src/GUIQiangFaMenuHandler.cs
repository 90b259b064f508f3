using UnityEngine;

/// <summary>
/// The tab menu of the raising screens (group "qiangFaMenuBtn"): a tab "btn" + mode for each screen;
/// the current one is drawn on; the raising tab opens its screen.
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

	public override bool onDummyDrawComponent(GUIMain.GUIComponentGroup componentGroup, int listItemIndex, GUIMain.GUIComponent component)
	{
		if (component._name == "btn" + _mode)
		{
			GUI.DrawTexture(component._rect, component._texture2DList[1]);
			return true;
		}
		return false;
	}

	public override bool onButtonPressed(GUIMain.GUIComponentGroup componentGroup, int listItemIndex, GUIMain.GUIComponent component)
	{
		if (component._name == "btnQiangFa")
		{
			GUIMainEventHandler.Instance.updateState(attachComponentTo<GUIQiangFaStateHandler>(gameObject));
			return true;
		}
		return false;
	}
}
