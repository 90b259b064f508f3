using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The popups: a queue shown one at a time over every screen, across levels, with their text and
/// buttons. A press goes to the popup's handler, and the popup closes when the handler answers true
/// or it has none; AUTO_DISMISS popups close by themselves after their dismiss time.
/// </summary>
public class GUIPopupStateHandler : GUISingleStateHandler<GUIPopupStateHandler>
{
	List<PopupInfo> _popups = new List<PopupInfo>();
	float _shownTime;

	protected override void Awake()
	{
		base.Awake();
		DontDestroyOnLoad(gameObject);
	}

	public override string getName()
	{
		return "Popup";
	}

	/// <summary>Queues the popup; one showing that CAN_BE_REPLACE gives way to it at once.</summary>
	public void addPopup(PopupInfo popupInfo)
	{
		if (_popups.Count > 0 && (_popups[0]._popupType & PopupType.CAN_BE_REPLACE) != 0)
		{
			_popups.RemoveAt(0);
			_shownTime = Time.time;
		}
		if (_popups.Count == 0)
		{
			_shownTime = Time.time;
		}
		_popups.Add(popupInfo);
	}

	public void removePopup(string popupId)
	{
		for (int i = _popups.Count - 1; i >= 0; i--)
		{
			if (_popups[i]._popupId == popupId)
			{
				removeAt(i);
			}
		}
	}

	public bool hasPopup()
	{
		return _popups.Count > 0;
	}

	void removeAt(int index)
	{
		_popups.RemoveAt(index);
		if (index == 0)
		{
			_shownTime = Time.time;
		}
	}

	void Update()
	{
		if (_popups.Count > 0 && _popups[0]._dismissTime >= 0 && Time.time - _shownTime >= _popups[0]._dismissTime)
		{
			removeAt(0);
		}
	}

	public override bool onDummyDrawComponent(GUIMain.GUIComponentGroup componentGroup, int listItemIndex, GUIMain.GUIComponent component)
	{
		// A press earlier in this frame may have closed the last popup.
		if (_popups.Count == 0)
		{
			return true;
		}
		PopupInfo popup = _popups[0];
		string name = component._name;
		bool twoButtons = popup._btnType1 != PopupButtonType.NONE && popup._btnType2 != PopupButtonType.NONE;
		if (name == "popupBg")
		{
			GUI.DrawTexture(component._rect, component._texture2DList[0]);
			// A MANUAL_CANCEL popup without buttons is cancelled by a tap on it.
			bool noButton = popup._btnType1 == PopupButtonType.NONE && popup._btnType2 == PopupButtonType.NONE && !popup._displayBtnClose;
			if (noButton && (popup._popupType & PopupType.MANUAL_CANCEL) != 0 && GUIMain.Instance.drawDummyButton(component._rect))
			{
				removeAt(0);
			}
		}
		else if (name == "tips")
		{
			GUI.Label(component._rect, popup._tips, GUIMain._middleCenterLabel);
		}
		else if (name == "btnLeft" || name == "btnRight")
		{
			if (twoButtons)
			{
				drawButton(component, name == "btnLeft" ? popup._btnType1 : popup._btnType2);
			}
		}
		else if (name == "btnCenter")
		{
			if (!twoButtons)
			{
				drawButton(component, popup._btnType1 != PopupButtonType.NONE ? popup._btnType1 : popup._btnType2);
			}
		}
		else if (name == "btnClose")
		{
			if (popup._displayBtnClose)
			{
				drawButton(component, PopupButtonType.CLOSE);
			}
		}
		else
		{
			return false;
		}
		return true;
	}

	void drawButton(GUIMain.GUIComponent component, PopupButtonType buttonType)
	{
		if (buttonType == PopupButtonType.NONE || !GUI.Button(component._rect, buttonType.ToString()))
		{
			return;
		}
		PopupInfo popup = _popups[0];
		if (popup._handler == null || popup._handler.onPopupButtonPressed(popup._popupId, buttonType))
		{
			removeAt(0);
		}
	}
}
