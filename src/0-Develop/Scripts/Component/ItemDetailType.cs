/// <summary>
/// アイテム詳細ダイアログの表示内容
/// </summary>
public enum ItemDetailType
{
	ENEMY_UNIT,	// 敵ユニット（SetInfoEnemy）
}
