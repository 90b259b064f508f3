/// <summary>
/// A supporter the player has, with its quality and level.
/// </summary>
public class SupporterAttrib
{
	public int uniqueId;
	public SupporterInfo supporterInfo;
	public int quality;
	public int level = 1;

	public static SupporterAttrib createSupporterAttrib(SupporterInfo supporterInfo, int quality)
	{
		SupporterAttrib supporterAttrib = new SupporterAttrib();
		supporterAttrib.supporterInfo = supporterInfo;
		supporterAttrib.quality = quality;
		return supporterAttrib;
	}

	public SupporterAttrib Clone()
	{
		return (SupporterAttrib)MemberwiseClone();
	}
}
