/// <summary>
/// Tutor lesson.
/// </summary>
public class GUITutorUnlockWorldBossStateHandler : GUIStateHandler
{
}
