/// <summary>
/// NONE means bare-handed and is zero. Values follow declaration order, and many come in one-handed
/// and two-handed pairs, so add new weapons at the end to keep existing numbers.
/// </summary>
public enum WeaponType
{
	/// <summary>
	/// 素手
	/// </summary>
	NONE,
	/// <summary>
	/// 大剑
	/// </summary>
	LSWORD,
	/// <summary>
	/// 长枪
	/// </summary>
	SPEAR,
	/// <summary>
	/// 弓
	/// </summary>
	BOW,
	/// <summary>
	/// 重剑
	/// </summary>
	HEAVY,
	/// <summary>
	/// 匕首
	/// </summary>
	KNIFE,
	/// <summary>
	/// 单手武侠剑
	/// </summary>
	WSWORD_1H,
	/// <summary>
	/// 双手武侠剑
	/// </summary>
	WSWORD_2H,
	/// <summary>
	/// 单手爪
	/// </summary>
	CLAW_1H,
	/// <summary>
	/// 双手爪
	/// </summary>
	CLAW_2H,
	/// <summary>
	/// 单手枪
	/// </summary>
	GUN_1H,
	/// <summary>
	/// 双手枪
	/// </summary>
	GUN_2H,
	/// <summary>
	/// 单手格挡射击类
	/// </summary>
	NSHOOT_1H,
	/// <summary>
	/// 双手格挡射击类
	/// </summary>
	NSHOOT_2H,
	/// <summary>
	/// 单手锤
	/// </summary>
	WMALLET_1H,
	/// <summary>
	/// 双手锤
	/// </summary>
	WMALLET_2H,
}
