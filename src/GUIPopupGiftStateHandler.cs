using System.Collections.Generic;

/// <summary>
/// The gift popup a screen opens on entry. Each place's gift is a row of Resources/Tables/Gift.txt,
/// "place textId" (the text in group Popup); it shows once while the level lasts, or each time when
/// forced. A place without a row shows none.
/// </summary>
public class GUIPopupGiftStateHandler : GUIStateHandler
{
	HashSet<string> _shownPlaces = new HashSet<string>();

	public void display(string giftPlace, bool force)
	{
		if (!force && _shownPlaces.Contains(giftPlace))
		{
			return;
		}
		foreach (string[] columns in InfoRes<InvItemInfo>.readTable("Gift"))
		{
			if (columns[0] == giftPlace)
			{
				_shownPlaces.Add(giftPlace);
				GUIPopupStateHandler.Instance.addPopup(PopupInfo.Create(null, "gift",
						TextResLang.get(GameConfig.TextResGroupEnum.Popup, int.Parse(columns[1])),
						PopupType.MANUAL_CANCEL, PopupButtonType.OK));
			}
		}
	}
}
