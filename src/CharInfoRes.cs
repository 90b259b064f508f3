/// <summary>
/// The character table.
/// </summary>
public class CharInfoRes : InfoRes<CharInfo>
{
	public CharInfoRes() : base("Char", CharInfo.parse)
	{
	}

	public CharInfo getCharInfo(int charInfoId)
	{
		return getInfo(charInfoId) as CharInfo;
	}
}
