/// <summary>
/// Tutor lesson.
/// </summary>
public class GUITutorUpLevel3StateHandler : GUIStateHandler
{
}
