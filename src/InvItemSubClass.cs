/// <summary>
/// The kind of an item within its class; the filters and the compound screen tell items apart by it.
/// </summary>
public enum InvItemSubClass
{
	NONE,
	WEAPON,
	HELMET,
	BODY_ARMOR,
	LEG_ARMOR,
	SLOT_ITEM,
	FOOD_HP,
	FOOD_MP,
	FOOD_REVIVE,
	MATERIAL_WEAPON,
	MATERIAL_CHAR,
	MATERIAL_SUPPORTER,
	MATERIAL_SLOT_ITEM,
	FUNCTIONAL,
}
