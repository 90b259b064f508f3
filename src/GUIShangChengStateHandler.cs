using System.Collections.Generic;

/// <summary>
/// State: the shop. Its menus and jobs are not part of this code; its helpers are used by the
/// screens that sell.
/// </summary>
public class GUIShangChengStateHandler : GUIStateHandler
{
	/// <summary>The entry of the item mall with that product identifier; null when there is none.</summary>
	public static GameItemmallData.Data getItemmallData(string productIdentifier, List<GameItemmallData.Data> dataList)
	{
		if (dataList == null)
		{
			return null;
		}
		return dataList.Find(data => data._productIdentifier == productIdentifier);
	}

	/// <summary>Tells the player what a purchase gave.</summary>
	public static void noticeItemmallResult(bool result, GameItemmallData.Data data)
	{
		string tips = result
			? string.Format(TextResLang.get(GameConfig.TextResGroupEnum.Popup, 51), TextResLang.get(GameConfig.TextResGroupEnum.Attribute, 9), data.getGoldcoinGain())
			: TextResLang.get(GameConfig.TextResGroupEnum.Popup, 1);
		GUIPopupStateHandler.Instance.addPopup(PopupInfo.Create(null, "itemmall", tips, PopupType.MANUAL_CANCEL, PopupButtonType.OK));
	}
}
