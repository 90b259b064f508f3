/// <summary>
/// Declaration order fixes each state's integer value; insert new states only at the end.
/// </summary>
public enum ItemmallPayState {
	/** 对应的平台不可用（可能平台没安装等） */ 
	UNAVAILABLE,
	/** 等待初始化 */
	WAIT_INIT,
	/** 空闲（等待购买等操作） */
	IDLE,
	/** 等待支付中 */
	WAIT_PURCHASE,
	/** 等待平台恢复支付 */
	WAIT_RESTORING,
}
