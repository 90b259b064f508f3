/// <summary>
/// Tutor lesson: levels gained, at the end of a stage once stage 403 was played.
/// </summary>
public class GUITutorUpLevel3StateHandler : GUITutorLessonStateHandler
{
	public GUITutorUpLevel3StateHandler() : base(GUITutorStateHandler.TutorFlag.GUI_UP_LEVEL_3)
	{
	}
}
