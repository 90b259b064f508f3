/// <summary>
/// The item table.
/// </summary>
public class InvItemInfoRes : InfoRes<InvItemInfo>
{
	public InvItemInfoRes() : base("Item", InvItemInfo.parse)
	{
	}

	public InvItemInfo getItemInfo(int itemId)
	{
		return getInfo(itemId) as InvItemInfo;
	}
}
