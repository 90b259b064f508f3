using UnityEngine;

/// <summary>
/// A tutor lesson, drawn over the tutor's layout ("Tutor"): it shows its tip (text Tutor N, N the
/// lesson's TutorFlag) in the "tutorTips" group's drawTool, and its OK button there finishes it.
/// </summary>
public class GUITutorLessonStateHandler : GUIStateHandler
{
	GUITutorStateHandler.TutorFlag _tutorFlag;

	protected GUITutorLessonStateHandler(GUITutorStateHandler.TutorFlag tutorFlag)
	{
		_tutorFlag = tutorFlag;
	}

	public override bool onButtonPressed(GUIMain.GUIComponentGroup componentGroup, int listItemIndex, GUIMain.GUIComponent component)
	{
		if (componentGroup._groupName == "tutorTips" && component._name == "btnOK")
		{
			GUITutorStateHandler.Instance.finishedTutorMode(_tutorFlag);
			return true;
		}
		return false;
	}

	public override bool onDummyDrawComponent(GUIMain.GUIComponentGroup componentGroup, int listItemIndex, GUIMain.GUIComponent component)
	{
		if (componentGroup._groupName == "tutorTips" && component._name == "drawTool")
		{
			GUI.Label(component._rect, TextResLang.get(GameConfig.TextResGroupEnum.Tutor, (int)_tutorFlag), GUIMain._middleCenterLabel);
			return true;
		}
		return false;
	}
}
