/// <summary>
/// State: the end of a stage: its result. Its menus and jobs are not part of this code.
/// </summary>
public class GUIEndStageStateHandler : GUIStateHandler
{
}
