/// <summary>
/// スキル威力の元になるステータス (MstSkillDto.source の値)
/// </summary>
public enum SkillSource
{
    HP = 1,
    ATK,
    MATK,
    DEF,
    MDEF,
    CRI,
    SPEED,
    HIT,
    AVD,
    VIT,
    INTERVAL,
    RANGE,
    BREAKTHROUGH,
    BACKATTACK,
    AP,
    DP,
}
