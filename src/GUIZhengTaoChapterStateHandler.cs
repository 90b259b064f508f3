/// <summary>
/// State: the chapter selection screen. Its menus and jobs are not part of this code.
/// </summary>
public class GUIZhengTaoChapterStateHandler : GUIStateHandler
{
}
