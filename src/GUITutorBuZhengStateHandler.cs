/// <summary>
/// Tutor lesson: the battle lineup, in the camp.
/// </summary>
public class GUITutorBuZhengStateHandler : GUITutorLessonStateHandler
{
	public GUITutorBuZhengStateHandler() : base(GUITutorStateHandler.TutorFlag.GUI_BU_ZHENG)
	{
	}
}
