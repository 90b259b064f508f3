using System;

/// <summary>
/// One row of the item table (Resources/Tables/Item.txt): "itemId class subClass weaponType rare
/// maxQuality maxSlot maxLevel"; the item's name is Item text itemId.
/// </summary>
public class InvItemInfo : IIndexedInfo
{
	public int itemId;
	public int itemNameId;
	public InvItemClass itemClass;
	public InvItemSubClass itemSubClass;
	public WeaponType weaponType;
	public int rare;
	public int maxQuality;
	public int maxSlot;
	public int maxLevel;

	public int InfoId
	{
		get { return itemId; }
	}

	public static InvItemInfo parse(string[] columns)
	{
		InvItemInfo info = new InvItemInfo();
		info.itemId = int.Parse(columns[0]);
		info.itemNameId = info.itemId;
		info.itemClass = (InvItemClass)Enum.Parse(typeof(InvItemClass), columns[1]);
		info.itemSubClass = (InvItemSubClass)Enum.Parse(typeof(InvItemSubClass), columns[2]);
		info.weaponType = (WeaponType)Enum.Parse(typeof(WeaponType), columns[3]);
		info.rare = int.Parse(columns[4]);
		info.maxQuality = int.Parse(columns[5]);
		info.maxSlot = int.Parse(columns[6]);
		info.maxLevel = int.Parse(columns[7]);
		return info;
	}

	/// <summary>Items of these classes stack: one entry with a quantity instead of one per piece.</summary>
	public static bool isQtyItem(InvItemClass itemClass)
	{
		return itemClass == InvItemClass.FOOD || itemClass == InvItemClass.MATERIAL
			|| itemClass == InvItemClass.FUNCTIONAL || itemClass == InvItemClass.QUEST;
	}
}
