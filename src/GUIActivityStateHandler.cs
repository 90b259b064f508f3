/// <summary>
/// State: the activities screen. Its menus and jobs are not part of this code.
/// </summary>
public class GUIActivityStateHandler : GUIStateHandler
{
}
