/// <summary>
/// 建物の種類（MstBuildingDto.type）
/// </summary>
public enum BuildingType {
	/// <summary>
	/// These numbers are stored values (MstBuildingDto.type). The aliases below reuse them, so an
	/// alias compares equal to its original and cannot be a separate switch case.
	/// </summary>
	Food = 1,
	Bed = 2,
	Mine = 3,
	TrainingCenter = 4,
	Dojo = 5,
	Cave = 6,
	BlackSmith = 7,
	Wood = 8,
	Fishing = 9,
	Summon = 10,
	House = 11,
	ExtensionLv1 = 31,
	ExtensionLv2 = 32,
	ExtensionLv3 = 33,
	ExtensionLv4 = 34,

	// 別名
	VILLAGE = Food,			// チュートリアルで触れる村（フルーツ施設）
	TreasureHouse = Food,	// チュートリアルで建てる宝庫
	Product = Bed,			// ストレスが溜まっていても使える施設
	Rest = TrainingCenter,
	Smithy = BlackSmith,
	Downloadble = Fishing,	// ストレスが溜まっていても使える施設
	FACILITY = Summon,		// チュートリアルで触れる施設
}
