// The battle's types, named only in the signatures of the battle interfaces (IAttacker, IAttacked,
// IUnitAttribCPN); the battle itself is not part of this code.
public class UnitBattleAttrib { }
public class SkillInfo { }
public class SkillEvent { }
public enum DamageType { }
public class DamageResult { }
public enum UnitAttribModifierEnum { }
public class BuffInfo { }
public class AttackHitData { }
public class UnitControllerBase { }
