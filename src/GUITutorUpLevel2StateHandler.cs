/// <summary>
/// Tutor lesson.
/// </summary>
public class GUITutorUpLevel2StateHandler : GUIStateHandler
{
}
