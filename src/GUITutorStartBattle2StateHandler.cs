/// <summary>
/// Tutor lesson: the next battle, in the camp.
/// </summary>
public class GUITutorStartBattle2StateHandler : GUITutorLessonStateHandler
{
	public GUITutorStartBattle2StateHandler() : base(GUITutorStateHandler.TutorFlag.GUI_START_BATTLE_2)
	{
	}
}
