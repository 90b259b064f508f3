/// <summary>
/// Tutor lesson: levels gained, at the end of a stage.
/// </summary>
public class GUITutorUpLevel1StateHandler : GUITutorLessonStateHandler
{
	public GUITutorUpLevel1StateHandler() : base(GUITutorStateHandler.TutorFlag.GUI_UP_LEVEL_1)
	{
	}
}
