/// <summary>
/// Tutor lesson.
/// </summary>
public class GUITutorUpLevel1StateHandler : GUIStateHandler
{
}
