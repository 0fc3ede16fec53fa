/// <summary>
/// 建物の分類（MstBuildingDto.category）
/// </summary>
public enum BuildingCategoryType
{
	Normal = 0,
	Rubble = 1,		// 瓦礫（撤去する障害物）
}
