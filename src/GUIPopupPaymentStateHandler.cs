/// <summary>
/// Pays for a purchase through the billing SDK and tells the listener the outcome.
/// </summary>
public class GUIPopupPaymentStateHandler : GUIStateHandler
{
	public void purchase(ItemmallPurchaseDetail detail, ItemmallPayStateListener listener)
	{
	}
}
