/// <summary>
/// Records a finished tutor lesson.
/// </summary>
public class GameSetTutorFlagCmd : GameConnectionCmd
{
	public Inventory.TutorLesson _tutorLesson;
}
