/// <summary>
/// State: the camp's main screen. Its menus and jobs are not part of this code.
/// </summary>
public class GUIMainStateHandler : GUIStateHandler
{
}
