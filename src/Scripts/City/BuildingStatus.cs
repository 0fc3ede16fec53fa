/// <summary>
/// 建物の状態（TblBuildingDto.buildingState）
/// </summary>
public enum BuildingStatus {
	Construction = 0,	// 建造中
}
