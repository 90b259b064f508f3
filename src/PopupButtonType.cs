/// <summary>
/// The buttons a popup can show; the pressed one goes to the popup's handler.
/// </summary>
public enum PopupButtonType
{
	NONE,
	OK,
	CANCEL,
	CLOSE,
}
