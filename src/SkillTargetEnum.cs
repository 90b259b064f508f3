using System;

/// <summary>
/// 技能目标类型
/// </summary>
[Flags]
public enum SkillTargetEnum
{
	/// <summary>
	/// 无目标
	/// </summary>
	NONE = 0,
	/// <summary>
	/// 自身
	/// </summary>
	SELF = 1,
	/// <summary>
	/// 队友（不包括自己）
	/// </summary>
	TEAMMATE_EXCLUSIVE = 1 << 1,
	/// <summary>
	/// 队友（包括自己）
	/// </summary>
	TEAM = SELF | TEAMMATE_EXCLUSIVE,
	/// <summary>
	/// 同方（不包括自己）
	/// </summary>
	FRIEND_EXCLUSIVE = 1 << 2,
	/// <summary>
	/// 同方（包括自己）
	/// </summary>
	FRIEND = SELF | TEAMMATE_EXCLUSIVE | FRIEND_EXCLUSIVE,
	/// <summary>
	/// 友方（不包括自己）
	/// </summary>
	ALLY_EXCLUSIVE = 1 << 3,
	/// <summary>
	/// 友方（包括自己）
	/// </summary>
	ALLY = FRIEND | ALLY_EXCLUSIVE,
	/// <summary>
	/// 中立目标
	/// </summary>
	NEUTRAL = 1 << 4,
	/// <summary>
	/// 敌对目标
	/// </summary>
	HOSTILE = 1 << 5,
	/// <summary>
	/// 非自己目标
	/// </summary>
	UNFRIEND = HOSTILE | NEUTRAL,
	/// <summary>
	/// 所有，不包含自己
	/// </summary>
	EXCEPT_SELF = 254,
	/// <summary>
	/// 所有，包含自己
	/// </summary>
	ALL = 255,
}
