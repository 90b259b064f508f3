/// <summary>
/// State: the account registration screen. Its menus and jobs are not part of this code.
/// </summary>
public class GUIRegisterStateHandler : GUIStateHandler
{
}
