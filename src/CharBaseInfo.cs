/// <summary>
/// What characters and supporters share in their tables: "charInfoId rare maxLevel"; the name is Char
/// text charInfoId.
/// </summary>
public class CharBaseInfo : IIndexedInfo
{
	public int charInfoId;
	public int charNickNameId;
	public int rare;
	public int maxLevel;

	public int InfoId
	{
		get { return charInfoId; }
	}

	protected static T parse<T>(string[] columns) where T : CharBaseInfo, new()
	{
		T info = new T();
		info.charInfoId = int.Parse(columns[0]);
		info.charNickNameId = info.charInfoId;
		info.rare = int.Parse(columns[1]);
		info.maxLevel = int.Parse(columns[2]);
		return info;
	}
}
