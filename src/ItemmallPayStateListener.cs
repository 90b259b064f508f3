/**
 * 支付状态改变侦听接口
 */ 
public interface ItemmallPayStateListener {

	/**
	 * 支付完成
	 * 
	 * @param itemmallPurchaseDetail 完成支付的详细信息
	 */ 
	void purchaseSuccessful(ItemmallPurchaseDetail itemmallPurchaseDetail);

	/**
	 * 用户取消
	 */ 
	void purchaseCancelled();

	/**
	 * 内部错误
	 * 
	 * @param error 错误原因（debug使用，生产环境不需要）
	 */ 
	void purchaseFailed(string error);
}
