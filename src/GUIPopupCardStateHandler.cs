/*
 * Shows one item, character or supporter as a card: display stores the info and the close
 * callback, names this layout as the non-freezable one and freezes the GUI, so only the card takes
 * input. Icon, name and quality are drawn from the info instead of the layout; the close button
 * unfreezes the GUI and then runs the callback.
 */
using System;
using UnityEngine;

/// <summary>
/// The card of an item, character or supporter, shown over the screen until closed.
/// </summary>
public class GUIPopupCardStateHandler : GUISingleStateHandler<GUIPopupCardStateHandler>
{
	ItemCharSupporterInfo _info;
	Action _onClose;

	public override string getName()
	{
		return "PopupCard";
	}

	public void display(ItemCharSupporterInfo info, Action onClose = null)
	{
		_info = info;
		_onClose = onClose;
		GUIMain.Instance.setNonFreezableComponentGroup(getName());
		GUIMain.Instance.setFreezeGUI(true);
	}

	public override bool onDummyDrawComponent(GUIMain.GUIComponentGroup componentGroup, int listItemIndex, GUIMain.GUIComponent component)
	{
		if (component._name == "icon")
		{
			GUI.DrawTexture(component._rect, _info.getDisplayIcon());
			return true;
		}
		if (component._name == "name")
		{
			GUI.Label(component._rect, _info.getDisplayName(TextResLang.textResInstance), GUIMain._middleCenterLabel);
			return true;
		}
		if (component._name == "quality")
		{
			if (_info.canDisplayQuality())
			{
				// Quality is shown as quality + 1 stars, so quality 2 gives three.
				GUI.Label(component._rect, new string('*', _info.getQuality() + 1), GUIMain._middleCenterLabel);
			}
			return true;
		}
		return false;
	}

	public override bool onButtonPressed(GUIMain.GUIComponentGroup componentGroup, int listItemIndex, GUIMain.GUIComponent component)
	{
		if (component._name == "btnClose")
		{
			GUIMain.Instance.setFreezeGUI(false);
			if (_onClose != null)
			{
				_onClose();
			}
			return true;
		}
		return false;
	}
}
