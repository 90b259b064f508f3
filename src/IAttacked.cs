/*
 * Defines what a unit must expose to be chosen as a target and then hit, damaged, healed or pushed
 * by an IAttacker. Skill code can check the target type and whether damage is allowed, then
 * deliver the effect through this same interface.
 */
using UnityEngine;
using System.Collections.Generic;

public interface IAttacked
{
	GameObject gameObject { get; }
	Transform transform { get; }
	IUnitAttribCPN UnitAttribComponent { get; }
	bool Targetable { get; }
	bool IsGuestTarget { get; }

	int GetInstanceID();
	bool isPlayer();
	List<UnitControllerBase> TargetByList { get; }

	/// <summary>
	/// targetType is a SkillTargetEnum flags value, so one check can cover combined groups such as
	/// TEAM or UNFRIEND.
	/// </summary>
	bool isTargetType(IAttacker sourceUnit, int sourceSideId, SkillTargetEnum targetType);
	bool canSufferDamage(IAttacker sourceUnit, int sideId);
	bool execBeforeHitEvent(IAttacker sourceUnit);

	bool inUnitSearchArea(Transform searcherTransform, Vector3 localDelta, float unitBodyRadius, float unitBodyHeight
		, Vector3 searchDimension, Vector3 searchEAngles);
	Vector3 ClosestPointOnBounds(Vector3 bulletPos);

	void receiveHeal(IAttacker sourceUnit, SkillInfo sourceSkillInfo, SkillEvent bulletEvent);
	void onSufferDamage(IAttacker sourceUnit, DamageResult damageResult, AttackHitData attackHitData);
	void addImpact(Vector3 impactVelocity);
}
