/// <summary>
/// Tutor lesson.
/// </summary>
public class GUITutorUnlockPvpStateHandler : GUIStateHandler
{
}
