/// <summary>
/// Lists the kinds of content a news entry can hold.
/// </summary>
public enum NewsContentEnum {
	Text,
	HyperLink,
	Image
}
