public struct SkillStatus
{
    public int Id;

    public int AttackType;

    public int SkillType;

    public int RangeType;

    public int Range;

    public int Speed;

    public int SourceType;

    public int Source;

    public int Value;

    public int Time;

    public int[] Weight;

    public MstSkillEffectDto[] Effect;
}
