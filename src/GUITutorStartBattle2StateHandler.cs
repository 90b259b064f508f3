/// <summary>
/// Tutor lesson.
/// </summary>
public class GUITutorStartBattle2StateHandler : GUIStateHandler
{
}
