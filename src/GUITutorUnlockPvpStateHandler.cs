/// <summary>
/// Tutor lesson: versus unlocked, in the camp.
/// </summary>
public class GUITutorUnlockPvpStateHandler : GUITutorLessonStateHandler
{
	public GUITutorUnlockPvpStateHandler() : base(GUITutorStateHandler.TutorFlag.UNLOCK_PVP)
	{
	}
}
