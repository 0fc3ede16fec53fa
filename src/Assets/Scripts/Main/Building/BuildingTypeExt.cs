/*
 * Maps a building type to its display name, English or Japanese by the current language, or an
 * empty string past the table.
 */
using UnityEngine;
public static class BuildingTypeExt {

	public static string DisplayName(this BuildingType _type) {
		string[] jpText = { "フルーツ施設", "モンスターベッド", "コイン鉱山", "訓練所", "アカデミー", "洞窟", "鍛冶工房", "材木場", "釣り場" };
		string[] engText = { "Fruit facility", "Healing  space", "Coin dig", "Training", "Academy", "Cave", "Blacksmith", "Wood plants", "Fishing" };

		// Type 1 maps to index 0, so type 3 gives "Coin dig" in English; types above 9 return
		// empty.
		if((int)_type - 1 < jpText.Length) {
			if(CityDataManager.Language == Language.English) {
				return engText[(int)_type - 1];
			} else {
				return jpText[(int)_type - 1];
			}
		}
		return string.Empty;
	}
}
