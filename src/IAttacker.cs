/*
 * Defines the attacking side: it applies damage to an IAttacked target, is told of damage dealt
 * and kills, and exposes SideId.
 */
using UnityEngine;

public interface IAttacker
{
	GameObject gameObject { get; }
	Transform transform { get; }
	IUnitAttribCPN UnitAttribComponent { get; }

	int GetInstanceID();
	bool isPlayer();
	bool IsGuestTarget { get; }
	int SideId { get; }

	void damageTarget(IAttacked target, UnitBattleAttrib attackerBattleAttrib, SkillInfo skillInfo, SkillEvent skillEvent);

	void onMakeDamage(IAttacked target, int damage);
	void onKill(IAttacked target);
}
