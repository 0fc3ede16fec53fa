/// <summary>
/// ボスの技の種類 (BossBase の bossAttackTargetList / haveSkillIds の添字)
/// </summary>
public enum BossSkillType
{
	Skill = 0,
	Attack_2 = 1,
	Attack_3 = 2,
}
