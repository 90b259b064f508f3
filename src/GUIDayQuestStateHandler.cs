/// <summary>
/// State: the daily quests screen. Its menus and jobs are not part of this code.
/// </summary>
public class GUIDayQuestStateHandler : GUIStateHandler
{
}
