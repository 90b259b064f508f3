/// <summary>
/// Tutor lesson: the first battle, in the camp.
/// </summary>
public class GUITutorStartBattleStateHandler : GUITutorLessonStateHandler
{
	public GUITutorStartBattleStateHandler() : base(GUITutorStateHandler.TutorFlag.GUI_START_BATTLE_1)
	{
	}
}
