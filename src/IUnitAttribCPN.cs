/// <summary>
/// Exposes a unit's attribute state. It computes battle attributes for a damage type, resolves
/// incoming attack damage, grants experience and mana on kills, and adds or clears buffs within a
/// clean-level range.
/// </summary>
public interface IUnitAttribCPN
{
	bool IsDead { get; }

	UnitBattleAttrib calcBattleAttrib(DamageType skillDamageType);

	int getModifier(UnitAttribModifierEnum modifierEnum);

	int CurPainDef { get; }

	DamageResult sufferAttackDamage(IAttacker sourceUnit, DamageType damageType, UnitBattleAttrib attackerBattleAttrib
			, int atkGain, int atkAdd, int damageGain);
	void gainExp(int expAdd, bool byKillNPC);
	void absorbMpByKill();

	bool addBuff(BuffInfo newBuffInfo, bool realOrTest);
	bool cleanBuff(int minCleanLevel, int maxCleanLevel, bool realOrTest = true);
}
