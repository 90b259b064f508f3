/// <summary>
/// A reward a stage may give: an item, or a character or supporter, in a quantity range.
/// </summary>
public class RewardItemRec
{
	public InvItemInfo itemInfo;
	public CharBaseInfo charBaseInfo;
	public int qtyMin;
	public int qtyMax;
}
