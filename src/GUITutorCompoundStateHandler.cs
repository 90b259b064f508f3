/// <summary>
/// Tutor lesson.
/// </summary>
public class GUITutorCompoundStateHandler : GUIStateHandler
{
}
