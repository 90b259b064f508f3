/// <summary>
/// State: the list of the account's bypass accounts. Its menus and jobs are not part of this code.
/// </summary>
public class GUIBypassListStateHandler : GUIStateHandler
{
}
