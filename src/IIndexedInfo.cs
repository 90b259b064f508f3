/// <summary>
/// Marks a record that can be looked up by integer id.
/// </summary>
public interface IIndexedInfo
{
	int InfoId { get; }
}
