/// <summary>
/// One row of the character table (Resources/Tables/Char.txt).
/// </summary>
public class CharInfo : CharBaseInfo
{
	public static CharInfo parse(string[] columns)
	{
		return parse<CharInfo>(columns);
	}
}
