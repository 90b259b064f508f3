/// <summary>
/// State: the screen choosing an ally's backing before a stage. Its menus and jobs are not part of this code.
/// </summary>
public class GUIBackingStateHandler : GUIStateHandler
{
}
