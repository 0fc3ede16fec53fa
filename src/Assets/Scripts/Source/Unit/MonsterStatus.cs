public struct MonsterStatus
{
    public int Id;

    public string Name;

    public int Rare;

    public int AttackType;

    public int Hp;

    public int HpMax;

    public int Atk;

    public int Matk;

    public int Def;

    public int Mdef;

    public int Cri;

    public int Spd;

    public int Hit;

    public int Avd;

    public int Vit;

    public int Span;

    public int Range;

    public int BreakThrough;

    public int BackAttack;

    public int LifeRecovery;

    public int SkillId;

    public int[] Element;

    public MstAbilityDto[] Abillity;
}
