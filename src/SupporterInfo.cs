/// <summary>
/// One row of the supporter table (Resources/Tables/Supporter.txt).
/// </summary>
public class SupporterInfo : CharBaseInfo
{
	public static SupporterInfo parse(string[] columns)
	{
		return parse<SupporterInfo>(columns);
	}
}
