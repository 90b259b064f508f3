/// <summary>
/// An item the player has: a stack (qty) of a stacking item, or one piece with its quality, level and
/// the slot items embedded in it.
/// </summary>
public class InvItemData
{
	public int uniqueId;
	public InvItemInfo itemInfo;
	public int qty;
	public int quality;
	public int level = 1;
	public InvItemInfo[] slotItemInfos;

	public static InvItemData createItemData(InvItemInfo itemInfo, int qty, int quality)
	{
		InvItemData itemData = new InvItemData();
		itemData.itemInfo = itemInfo;
		itemData.qty = qty;
		itemData.quality = quality;
		return itemData;
	}

	public InvItemData Clone()
	{
		InvItemData clone = (InvItemData)MemberwiseClone();
		clone.slotItemInfos = slotItemInfos == null ? null : (InvItemInfo[])slotItemInfos.Clone();
		return clone;
	}
}
