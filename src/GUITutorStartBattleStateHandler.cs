/// <summary>
/// Tutor lesson.
/// </summary>
public class GUITutorStartBattleStateHandler : GUIStateHandler
{
}
