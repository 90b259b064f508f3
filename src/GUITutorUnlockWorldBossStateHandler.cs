/// <summary>
/// Tutor lesson: the world boss unlocked, in the camp.
/// </summary>
public class GUITutorUnlockWorldBossStateHandler : GUITutorLessonStateHandler
{
	public GUITutorUnlockWorldBossStateHandler() : base(GUITutorStateHandler.TutorFlag.UNLOCK_WORLDBOSS)
	{
	}
}
