/// <summary>
/// Lists inventory item categories; NONE is zero, the enum's default.
/// </summary>
public enum InvItemClass {
	NONE,
	EQUIP,
	FOOD,
	SLOT_ITEM,
	QUEST,
	MATERIAL,
	FUNCTIONAL
}
