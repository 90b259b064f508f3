/// <summary>
/// State: the screen raising characters and equipment. Its menus and jobs are not part of this code.
/// </summary>
public class GUIQiangFaStateHandler : GUIStateHandler
{
	/// <summary>What raising one level costs: 200 cash a level reached, and from level 50 on a gold
	/// coin a level above 49.</summary>
	public static void calcReqCashGoldcoin(ItemCharSupporterInfo info, out int cash, out int goldcoin)
	{
		int level = info.getLevel();
		cash = 200 * level;
		goldcoin = level >= 50 ? level - 49 : 0;
	}
}
