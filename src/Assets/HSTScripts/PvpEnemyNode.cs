/*
 * Shows one opponent deck: its unit icons, rank sprite, level and name, and a portrait. Click then
 * opens the ready window and records the opponent in PvpDialog, so Set must run first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PvpEnemyNode : NodeBase {

	[SerializeField]
	private PvpDialog	_pvpDialog	= null;

	[SerializeField]
	private CityMonsterIcon[]	_cityMonsterIconList	= null;

	[SerializeField]
	private Text	_levelText	= null;

	[SerializeField]
	private Image	userIcon = null;

	PvpDeckDto d = null;
	string name = string.Empty;

	public override void Set(INodeData data, Action<INodeData> onClick)
	{
		base.Set(data, onClick);
		this.d = data as PvpDeckDto;
		if (this.d == null) {
			Active = false;
			return;
		}

		// A single icon slot gets the random-deck layout, and any other count gets the full deck.
		if (this._cityMonsterIconList.Length == 1) {
			PvpDialog.SetRandomDeckIcons(this._cityMonsterIconList, this.d.tblUnitDtoList);
		} else {
			PvpDialog.SetDeckIcons(this._cityMonsterIconList, this.d.tblDeckDto, this.d.tblUnitDtoList);
		}


		if (this._icon != null) {
			this._icon.sprite = Define.GetRankSprite(d.rank);
		}

		if (this._levelText != null) {
			this._levelText.text = "Lv."+this.d.level + "\n" + this.d.name;
			// Single-line label passed to the ready window; it is refreshed only when _levelText
			// is assigned.
			this.name = "Lv."+this.d.level + " " + this.d.name;
		}

		if (this.userIcon != null) {
			// The portrait path comes from the unit's base id, e.g. base id 40 loads monster_40.
			// If a lookup or load fails and no sprite is set, monster_23 is used.
			MstUnitDto mstUnitDto = CityDataManager.LoadMstUnitFromId(d.iconNum);
			if (mstUnitDto != null) {
				MstUnitBaseDto mstUnitBaseDto = CityDataManager.LoadMstUnitBaseFromId(mstUnitDto.unitBaseId);
				if (mstUnitBaseDto != null) {
					this.userIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/MonsterIcon/monster_"+mstUnitBaseDto.id, string.Empty);					
				}
			}

			if (this.userIcon.sprite == null) {
				this.userIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/MonsterIcon/monster_"+23, string.Empty);	
			}
		}
	}

	public void Click()
	{
		if (this.d == null) return;

		if (this._pvpDialog != null) {
			this._pvpDialog.OpenReadyWindow(this.d, name);
		}
		PvpDialog.SetEnemyInfo(	this.d.name,
								this.d.enemyNo,
								this.d.level,
								this.d.rank,
								this.d.tblDeckDto,
								this.d.tblUnitDtoList);
	}
}
