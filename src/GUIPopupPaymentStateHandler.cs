using System.Globalization;

/// <summary>
/// Pays for a purchase through the billing SDK (Unicom VAC) and tells the listener the outcome; it
/// hears the SDK's answer through UnicomVACPluginMsgManager's events until that answer comes.
/// </summary>
public class GUIPopupPaymentStateHandler : GUIStateHandler
{
	ItemmallPurchaseDetail _detail;
	ItemmallPayStateListener _listener;

	public void purchase(ItemmallPurchaseDetail detail, ItemmallPayStateListener listener)
	{
		_detail = detail;
		_listener = listener;
		UnicomVACPluginMsgManager.purchaseOKEvent += onPurchaseOK;
		UnicomVACPluginMsgManager.purchaseFailEvent += onPurchaseFail;
		UnicomVACPluginMsgManager.purchaseCancelEvent += onPurchaseCancel;
		GameItemmallData.Data data = detail._itemmallData;
		string title = data._addGoldcoin + " " + TextResLang.get(GameConfig.TextResGroupEnum.Attribute, 9);
		UnicomVACPlugin.purchase(detail._productIdentifier, title, data._payRMB.ToString("0.00", CultureInfo.InvariantCulture), detail._paycode);
	}

	/// <summary>Stops hearing the SDK: one answer ends the purchase.</summary>
	ItemmallPayStateListener end()
	{
		UnicomVACPluginMsgManager.purchaseOKEvent -= onPurchaseOK;
		UnicomVACPluginMsgManager.purchaseFailEvent -= onPurchaseFail;
		UnicomVACPluginMsgManager.purchaseCancelEvent -= onPurchaseCancel;
		return _listener;
	}

	void onPurchaseOK(string param)
	{
		end().purchaseSuccessful(_detail);
	}

	void onPurchaseFail(string param)
	{
		end().purchaseFailed(param);
	}

	void onPurchaseCancel(string param)
	{
		end().purchaseCancelled();
	}
}
