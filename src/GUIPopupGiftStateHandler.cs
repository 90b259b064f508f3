/// <summary>
/// The gift popup a screen opens on entry.
/// </summary>
public class GUIPopupGiftStateHandler : GUIStateHandler
{
	public void display(string giftPlace, bool force)
	{
	}
}
