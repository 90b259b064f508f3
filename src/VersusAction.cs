/// <summary>
/// 1v1演武行为类型
/// </summary>
public enum VersusAction {
	/// <summary>
	/// 轮次变化
	/// </summary>
	ROUND_CHANGE,
	/// <summary>
	/// 演武结束
	/// </summary>
	VERSUS_END,
	/// <summary>
	/// 攻击行为
	/// </summary>
	ATTACK,
}
