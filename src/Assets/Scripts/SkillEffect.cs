/// <summary>
/// スキルの追加効果 (MstSkillEffectDto.id の値)
/// 効果時間はスキルの time (秒)
/// </summary>
public enum SkillEffect
{
	Poison = 1,		// 毒: 毎秒最大HPの2%のダメージ
	Stun = 2,		// 気絶: 行動できない
	Silent = 3,		// 沈黙: スキルを使えない
	Slow = 4,		// 鈍足: 移動速度が半分
	AtkUp = 5,		// 攻撃力上昇: 与えるダメージ1.3倍
	DefUp = 6,		// 防御力上昇: 受けるダメージ0.7倍
}
