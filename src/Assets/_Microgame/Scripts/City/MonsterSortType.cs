/// <summary>
/// モンスター一覧の並び順（ドロップダウンの番号）
/// </summary>
public enum MonsterSortType {
	level,
	rare,
	total_power,
	stress,
}
