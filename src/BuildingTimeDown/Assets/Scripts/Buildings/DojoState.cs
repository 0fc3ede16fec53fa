/// <summary>
/// 修行場の状態（TblBuildingDto.buildingMenuValue2）
/// </summary>
public enum DojoState {
	Speeding = 2,	// 加速中（所要時間半分）
}
