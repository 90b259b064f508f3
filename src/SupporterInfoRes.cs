/// <summary>
/// The supporter table.
/// </summary>
public class SupporterInfoRes : InfoRes<SupporterInfo>
{
	public SupporterInfoRes() : base("Supporter", SupporterInfo.parse)
	{
	}

	public SupporterInfo getSupporterInfo(int charInfoId)
	{
		// The as cast gives null when the entry for that id is not a SupporterInfo.
		return getInfo(charInfoId) as SupporterInfo;
	}
}
