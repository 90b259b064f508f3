/// <summary>
/// The settings popup, shown over the screen until closed: background music and sound effects on or
/// off (read when the camp's music starts). Its layout holds the sound settings only, so every mode shows them.
/// </summary>
public class GUIPopupSettingStateHandler : GUISingleStateHandler<GUIPopupSettingStateHandler>
{
	public enum Mode
	{
		ALL,
		SOUND_ONLY,
	}

	public override string getName()
	{
		return "PopupSetting";
	}

	public void display(Mode mode)
	{
		GUIMain.GUIComponentGroup group = GUIMain.Instance.getGUIComponentGroup("popupSetting");
		GUIMain.Instance.setGUIComponentSelectState(group, "chkMusic", GameConfig.EnableBackgroundMusic);
		GUIMain.Instance.setGUIComponentSelectState(group, "chkSound", GameConfig.EnableSoundEffect);
		GUIMain.Instance.setNonFreezableComponentGroup(getName());
		GUIMain.Instance.setFreezeGUI(true);
	}

	public override bool onButtonPressed(GUIMain.GUIComponentGroup componentGroup, int listItemIndex, GUIMain.GUIComponent component)
	{
		if (component._name == "chkMusic")
		{
			GameConfig.EnableBackgroundMusic = component._selected;
			return true;
		}
		if (component._name == "chkSound")
		{
			GameConfig.EnableSoundEffect = component._selected;
			return true;
		}
		if (component._name == "btnClose")
		{
			GUIMain.Instance.setFreezeGUI(false);
			return true;
		}
		return false;
	}
}
