/*
 * Fills one row of the battle-history list from a history record: opponent icon, level, name,
 * elapsed time, result, an offense-or-defense marker and a conditional reward button. The status
 * button hands the same record back to the owning history dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using JALNEDOR;

public class HstHorNode : NodeBase {
	[SerializeField]
	private Image resultImage;
	[SerializeField]
	private GameObject rewardButton;
	[SerializeField]
	private HorHistoryDialog hhdialog;
	[SerializeField]
	private Image ofenseOrDefense;
	private HorHistoryDto hhd;
	public override void Set(INodeData data, Action<INodeData> onClick) 	{
		base.Set(data, onClick);
		hhd = data as HorHistoryDto;
		if (_icon != null)
		{
			// The record's icon value is a unit id. It is resolved to the unit's base, and the
			// base id builds the sprite path.
			MstUnitDto mud = CityDataManager.LoadMstUnitFromId(hhd.enemyIcon);
			MstUnitBaseDto mubd = CityDataManager.LoadMstUnitBaseFromId(mud.unitBaseId);
			_icon.sprite =  Resources.Load<Sprite>(("AssetBundle/Common/Image/Icon/MonsterIcon/monster_" + mubd.id.ToString()), "");
		}
		if (_title != null) {
			_title.text = "Lv." + hhd.enemyLevel.ToString();
		}
		if (_description != null) {
			_description.text = hhd.enemyName;
		}
		if (_number != null) {
			// Shows only the largest nonzero unit, each truncated to a whole number; for example,
			// 90 minutes elapsed gives 0 days and 1 hour, so the label reads "1 hours ago". The
			// first unit is whole days divided by 365.
			TimeSpan ts = Service.ServerTime - hhd.insertDatetime;
			int days = (int)ts.TotalDays / 365;
			int day = (int)ts.TotalDays;
			int hours = (int)ts.TotalHours;
			int minutes = (int)ts.TotalMinutes;
			int seconds = (int)ts.TotalSeconds;
			if (days > 0) {
				if (CityDataManager.Language == Language.English) {
					_number.text = days.ToString() + " years ago";
				}else{
					_number.text = days.ToString() + "年前";
				}
			}else if (day > 0) {
				if (CityDataManager.Language == Language.English) {
					_number.text = day.ToString () + " days ago";
				}else{
					_number.text = day.ToString () + "日前";
				}
			} else if (hours > 0) {
				if (CityDataManager.Language == Language.English) {
					_number.text = hours.ToString () + " hours ago";
				}else{
					_number.text = hours.ToString () + "時間前";
				}
			} else if (minutes > 0) {
				if (CityDataManager.Language == Language.English) {
					_number.text = minutes.ToString () + " minutes ago";
				}else{
					_number.text = minutes.ToString () + "分前";
				}
			} else {
				if (CityDataManager.Language == Language.English) {
					_number.text = seconds.ToString () + " seconds ago";
				}else{
					_number.text = seconds.ToString () + "秒前";
				}
			}
			// These three visuals are set inside the elapsed-time block, so they update only when
			// the number label is assigned.
			if (resultImage != null) {
				resultImage.sprite = Resources.Load<Sprite>((hhd.userWin ? "AssetBundle/Common/Image/UI/win" : "AssetBundle/Common/Image/UI/lose"), "");
			}
			if (rewardButton != null) {
				// The button is shown only when get is 1 and user is 0; user also selects the
				// offense or defense sprite below.
				rewardButton.SetActive(hhd.get == 1 && hhd.user == 0);
			}
			if (ofenseOrDefense != null) {
				ofenseOrDefense.sprite = Resources.Load<Sprite>((hhd.user == 1 ? "AssetBundle/Common/Image/UI/Ofense" : "AssetBundle/Common/Image/UI/Defense"), "");
			}
		}
	}

	public void ClickStatusButton() {
		hhdialog.ClickStatusButton(hhd);
	}
}
