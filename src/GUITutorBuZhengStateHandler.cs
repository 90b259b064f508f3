/// <summary>
/// Tutor lesson.
/// </summary>
public class GUITutorBuZhengStateHandler : GUIStateHandler
{
}
