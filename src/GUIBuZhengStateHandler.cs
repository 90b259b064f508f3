/// <summary>
/// State: the battle line-up screen. Its menus and jobs are not part of this code.
/// </summary>
public class GUIBuZhengStateHandler : GUIStateHandler
{
}
