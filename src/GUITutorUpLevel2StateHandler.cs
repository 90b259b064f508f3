/// <summary>
/// Tutor lesson: levels gained, at the end of a stage once stage 402 was played.
/// </summary>
public class GUITutorUpLevel2StateHandler : GUITutorLessonStateHandler
{
	public GUITutorUpLevel2StateHandler() : base(GUITutorStateHandler.TutorFlag.GUI_UP_LEVEL_2)
	{
	}
}
