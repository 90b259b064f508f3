/// <summary>
/// One purchase under way: what is bought and how it is paid.
/// </summary>
public class ItemmallPurchaseDetail
{
	public GameItemmallData.Data _itemmallData;
	public int _itemmallId;
	public string _productIdentifier;
	public string _paycode;
	public int _payMethodId;
}
