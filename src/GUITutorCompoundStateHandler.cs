/// <summary>
/// Tutor lesson: compounding, in the camp. It opens the compound screen pointed at the material
/// the lesson is about; leaving it lets the screen show all its rows again.
/// </summary>
public class GUITutorCompoundStateHandler : GUITutorLessonStateHandler
{
	public const int MATERIAL_ITEM_ID = 4205;

	public GUITutorCompoundStateHandler() : base(GUITutorStateHandler.TutorFlag.GUI_COMPOUND)
	{
	}

	public override void enterState(EnterStateParam param)
	{
		GUICompoundStateHandler compound = attachComponentTo<GUICompoundStateHandler>(GUIMainEventHandler.Instance.gameObject);
		GUIMainEventHandler.Instance.updateState(compound);
		compound.setTutorMode(MATERIAL_ITEM_ID);
		compound.setTutorDrawIndex(compound.getTutorDrawIndex(MATERIAL_ITEM_ID));
	}

	public override void leaveState()
	{
		GUIMainEventHandler.Instance.GetComponent<GUICompoundStateHandler>().setTutorDrawIndex(-1);
	}
}
