/// <summary>
/// Holds an array of indexed records and a first id, with lookup by id.
/// </summary>
public interface IIndexedInfoRes
{
	int FirstInfoId { get; set; }
	IIndexedInfo[] InfoArray { get; set; }
	IIndexedInfo getInfo(int infoId);
}
