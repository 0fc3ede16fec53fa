/*
 * Shows one PvP history entry from an HstPvpDto: opponent level and name, a win or lose sprite, a
 * rank sprite, the time since the match, and an icon for the enemy's first unit. Decks are
 * comma-separated units whose fields are joined by '_' in UnitParam order. Set splits both decks
 * and keeps them, and GetParam and OpenPvpStatusWindow read them later.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class HstPvpNode : NodeBase {

	/// <summary>
	/// Field positions in one unit string, e.g. in 12_30_4_2_850 Level is 30 and Damage is 850.
	/// </summary>
	public enum UnitParam {
		MstUnitId,
		Level,
		Star,
		RankLevel,
		Damage,
	}

	[SerializeField]
	CityMonsterIcon	_cityMonsterIcon	= null;

	[SerializeField]
	private Text _levelText = null;

	[SerializeField]
	private Image _win = null;

	[SerializeField]
	private Text _timeText = null;

	[SerializeField]
	private PvpStatusDialog _pvpStatusDialog = null;

	HstPvpDto d = null;

	string[] playerUnitArray;
	string[] enemyUnitArray;

	/// <summary>
	/// Builds a TblUnitDto from a split unit string for the icon. Null or non-integer fields are
	/// skipped, and Damage has no case. An unknown base id leaves unitId unset, because continue
	/// moves straight on to the next field.
	/// </summary>
	public static void ConvertAndSetInfo(string[] unitParamArray, CityMonsterIcon cityMonsterIcon)
	{
		if (cityMonsterIcon == null || unitParamArray == null) return;

		TblUnitDto tblUnitDto = new TblUnitDto();
		for (int i = 0, length = unitParamArray.Length; i < length; i++) {
			if (unitParamArray[i] == null) continue;

			int param = -1;
			if (!int.TryParse(unitParamArray[i], out param)) continue;

			switch (i) {
				case (int) UnitParam.MstUnitId:
					MstUnitDto mstUnitDto = CityDataManager.LoadMstUnitFromBaseId(param);
					if (mstUnitDto == null) continue;
					tblUnitDto.unitId = mstUnitDto.id;
					break;
				case (int) UnitParam.Level:
					tblUnitDto.level = param;
					break;
				case (int) UnitParam.Star:
					tblUnitDto.rarity = param;
					break;
				case (int) UnitParam.RankLevel:
					tblUnitDto.lessonClass = param;
					break;
			}
		}

		cityMonsterIcon.SetInfo(tblUnitDto);
	}

	public override void Set(INodeData data, Action<INodeData> onClick)
	{
		base.Set(data, onClick);
		this.d = data as HstPvpDto;
		if (this.d == null) {
			Active = false;
			return;
		}

		if (this._levelText != null) {
			this._levelText.text = "Lv." + this.d.enemyLevel + " " + this.d.enemyName;
		}

		if (this._win != null) {
			this._win.sprite = Resources.Load<Sprite>((this.d.win != 0 ? "AssetBundle/Common/Image/UI/win" : "AssetBundle/Common/Image/UI/lose"), string.Empty);
		}

		if (this._icon != null) {
			this._icon.sprite = Define.GetRankSprite(d.enemyRank);
		}

		if (this._timeText != null) {
			// Shows the largest whole unit: 2 days 5 hours gives TotalDays 2.2 and prints 2 days.
			// Any non-English language gets the Japanese suffix.
			TimeSpan tspan = d.now - d.insertDatetime;
			// The cast applies before dividing, so 400.7 days gives 400 / 365 = 1 year.
			int elapsedTimeYear = (int) tspan.TotalDays / 365;

			int elapsedTimeDay = (int) tspan.TotalDays;
			int elapsedTimeHour = (int) tspan.TotalHours;
			int elapsedTimeMin = (int) tspan.TotalMinutes;
			int elapsedTimeSec = (int) tspan.TotalSeconds;

			// 経過時間年以上
			if (elapsedTimeYear > 0)
			{
				this._timeText.text = elapsedTimeYear + ((CityDataManager.Language != Language.English) ? "年前" : " years ago");
			}
			// 経過時間日以上
			else if (elapsedTimeDay > 0) 
			{
				this._timeText.text = elapsedTimeDay + ((CityDataManager.Language != Language.English) ? "日前" : " days ago");
			}
			// 経過時間時間以上
			else if (elapsedTimeHour > 0)
			{
				this._timeText.text = elapsedTimeHour + ((CityDataManager.Language != Language.English) ? "時間前" : " hours ago");
			}
			// 経過時間分以上
			else if (elapsedTimeMin > 0)
			{
				this._timeText.text = elapsedTimeMin + ((CityDataManager.Language != Language.English) ? "分前" : " minutes ago");
			}
			// 秒単位
			else
			{
				this._timeText.text = elapsedTimeSec + ((CityDataManager.Language != Language.English) ? "秒前" : " seconds ago");
			}
		}

		// Split unconditionally, so playerDeck and enemyDeck must be non-null here.
		playerUnitArray = d.playerDeck.Split(','); 
		enemyUnitArray = d.enemyDeck.Split(',');

		if (enemyUnitArray != null && enemyUnitArray.Length > 0) 
		{
			ConvertAndSetInfo(enemyUnitArray[0].Split('_'), this._cityMonsterIcon);
		}
	}

	/// <summary>
	/// Returns one field of the i-th enemy unit, or -1 when i is out of range or the field is
	/// absent or not an integer.
	/// </summary>
	int GetParam(int i, UnitParam unitParam)
	{
		if (i < 0 || enemyUnitArray == null || i >= enemyUnitArray.Length) return -1;

		string[] unitParamArray = enemyUnitArray[i].Split('_');
		int length = (int) unitParam;
		for (int j = 0, len = unitParamArray.Length; j < len; j++) {
			if (unitParamArray[j] == null || length != j) continue;

			int param = -1;
			if (!int.TryParse(unitParamArray[j], out param)) continue;

			return param;
		}

		return -1;
	}

	/// <summary>
	/// Highest value of one field across all units, starting at 0, so a null or empty array gives 0
	/// and negative values never win. Damage over 1_10_3_0_250 and 2_12_4_1_400 gives 400.
	/// </summary>
	public static int GetMaxParam(UnitParam unitParam, string[] unitArray)
	{
		if (unitArray == null) return 0;

		int result = 0;
		int length = (int) unitParam;
		for(int i = 0, len = unitArray.Length; i < len; i++) {
			if (unitArray[i] == null) continue;

			string[] unitParamArray = unitArray[i].Split('_');
			for (int j = 0, plen = unitParamArray.Length; j < plen; j++) {
				if (unitParamArray[j] == null || length != j) continue;
				
				int param = -1;
				if (!int.TryParse(unitParamArray[j], out param)) continue;

				if (result < param) result = param;
			}
		}

		return result;
	}

	public void OpenPvpStatusWindow()
	{
		if (this._pvpStatusDialog != null) {
			// Passes the larger of both decks' top Damage values, so the dialog gets one maximum
			// covering both sides.
			this._pvpStatusDialog.Open(this.playerUnitArray, this.enemyUnitArray, this.d.enemyName, this.d.enemyLevel, Mathf.Max(GetMaxParam(UnitParam.Damage, this.playerUnitArray), GetMaxParam(UnitParam.Damage, this.enemyUnitArray)));
		}
	}
}
