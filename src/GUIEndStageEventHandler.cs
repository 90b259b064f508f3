using UnityEngine;

/// <summary>
/// The end-stage level: the result of the stage just played.
/// </summary>
public class GUIEndStageEventHandler : GUISingleStateHandler<GUIEndStageEventHandler>
{
	public GuiTextureFont _itemQtyFont = new GuiTextureFont("fontItemQty", 16, 26);

	void Start()
	{
		GUIMain.Instance._sceneHandler = this;
		updateState(attachComponentTo<GUIEndStageStateHandler>(gameObject));
	}
}
