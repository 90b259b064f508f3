/// <summary>
/// State: the characters screen. Its menus and jobs are not part of this code.
/// </summary>
public class GUIRenWuStateHandler : GUIStateHandler
{
}
