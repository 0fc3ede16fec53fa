/*
 * Shows a unit's stats before and after equipping an item, with each after value colored by
 * whether it rose, fell or stayed the same. SetInfo computes both stat sets, fills the texts,
 * names the item and opens the dialog. ClickButton then passes the choice to
 * UnitDetailDialog.DesideArms, once per opening.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DetailArmsDialog : DialogScale
{
	[SerializeField] UnitDetailDialog udd;

	/// <summary>
	/// Names and order must match the Before/ and After/ children found in Reset, because each
	/// value is both a child name and an array index.
	/// </summary>
	enum DetailStatus
	{
		Hp,
		Atk,
		Matk,
		Def,
		Mdef,
		Cri,
		Hit,
		Avd,
		Vit,
		Brt,
		Bat,
		Lrc,
	}
	[SerializeField] Text[] beforeStatus;
	[SerializeField] Text[] afterStatus;

	[SerializeField] Text armsName;

	/// <summary>
	/// Blocks repeated confirm taps. Only SetInfo clears it.
	/// </summary>
	bool isConnecting = false;

	/// <summary>
	/// equalColor keeps its inspector value, while Reset overwrites upColor and downColor.
	/// </summary>
	[SerializeField] Color upColor = Color.white;
	[SerializeField] Color downColor = Color.white;
	[SerializeField] Color equalColor = Color.white;

	public override void Initialize()
	{
		base.Initialize();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	public override void CreatePrefab()
	{
		base.CreatePrefab();
	}

	/// <summary>
	/// Editor setup: looks up one Text per stat under Before and After, then takes the up and down
	/// colors from the prefab's current Hp and Atk after-texts.
	/// </summary>
	protected override void Reset()
	{
		base.Reset();
		beforeStatus = new Text[Enum.GetValues(typeof(DetailStatus)).Length];
		afterStatus = new Text[Enum.GetValues(typeof(DetailStatus)).Length];
		for (int i = 0, max = Enum.GetValues(typeof(DetailStatus)).Length; i < max; i++) {
			beforeStatus[i] = this.transform.FindDeep("Before/" + Enum.GetNames(typeof(DetailStatus))[i]).GetComponent<Text>();
			afterStatus[i] = this.transform.FindDeep("After/" + Enum.GetNames(typeof(DetailStatus))[i]).GetComponent<Text>();
		}

		upColor = afterStatus[(int)DetailStatus.Hp].color;
		downColor = afterStatus[(int)DetailStatus.Atk].color;
	}

	/// <summary>
	/// _tblItemId is the user item whose effect is previewed. A value of 0 or less gets the
	/// remove-equipment label instead of an arms name.
	/// </summary>
	public void SetInfo(TblUnitDto _tud, int _tblItemId)
	{
		var beforeMs = CityDataManager.GetMonsterAllStatus(_tud);
		var afterMs = CityDataManager.GetMonsterAllStatus(_tud, 0, _tblItemId);
		beforeStatus[(int)DetailStatus.Hp].text = beforeMs.Hp.ToString();
		beforeStatus[(int)DetailStatus.Atk].text = beforeMs.Atk.ToString();
		beforeStatus[(int)DetailStatus.Matk].text = beforeMs.Matk.ToString();
		beforeStatus[(int)DetailStatus.Def].text = beforeMs.Def.ToString();
		beforeStatus[(int)DetailStatus.Mdef].text = beforeMs.Mdef.ToString();
		beforeStatus[(int)DetailStatus.Cri].text = beforeMs.Cri.ToString();
		beforeStatus[(int)DetailStatus.Hit].text = beforeMs.Hit.ToString();
		beforeStatus[(int)DetailStatus.Avd].text = beforeMs.Avd.ToString();
		beforeStatus[(int)DetailStatus.Vit].text = beforeMs.Vit.ToString();
		beforeStatus[(int)DetailStatus.Brt].text = beforeMs.BreakThrough.ToString();
		beforeStatus[(int)DetailStatus.Bat].text = beforeMs.BackAttack.ToString();
		beforeStatus[(int)DetailStatus.Lrc].text = beforeMs.LifeRecovery.ToString();
		afterStatus[(int)DetailStatus.Hp].text = afterMs.Hp.ToString();
		afterStatus[(int)DetailStatus.Atk].text = afterMs.Atk.ToString();
		afterStatus[(int)DetailStatus.Matk].text = afterMs.Matk.ToString();
		afterStatus[(int)DetailStatus.Def].text = afterMs.Def.ToString();
		afterStatus[(int)DetailStatus.Mdef].text = afterMs.Mdef.ToString();
		afterStatus[(int)DetailStatus.Cri].text = afterMs.Cri.ToString();
		afterStatus[(int)DetailStatus.Hit].text = afterMs.Hit.ToString();
		afterStatus[(int)DetailStatus.Avd].text = afterMs.Avd.ToString();
		afterStatus[(int)DetailStatus.Vit].text = afterMs.Vit.ToString();
		afterStatus[(int)DetailStatus.Brt].text = afterMs.BreakThrough.ToString();
		afterStatus[(int)DetailStatus.Bat].text = afterMs.BackAttack.ToString();
		afterStatus[(int)DetailStatus.Lrc].text = afterMs.LifeRecovery.ToString();

		TextColorSetter(afterStatus[(int)DetailStatus.Hp], beforeMs.Hp, afterMs.Hp);
		TextColorSetter(afterStatus[(int)DetailStatus.Atk], beforeMs.Atk, afterMs.Atk);
		TextColorSetter(afterStatus[(int)DetailStatus.Matk], beforeMs.Matk, afterMs.Matk);
		TextColorSetter(afterStatus[(int)DetailStatus.Def], beforeMs.Def, afterMs.Def);
		TextColorSetter(afterStatus[(int)DetailStatus.Mdef], beforeMs.Mdef, afterMs.Mdef);
		TextColorSetter(afterStatus[(int)DetailStatus.Cri], beforeMs.Cri, afterMs.Cri);
		TextColorSetter(afterStatus[(int)DetailStatus.Hit], beforeMs.Hit, afterMs.Hit);
		TextColorSetter(afterStatus[(int)DetailStatus.Avd], beforeMs.Avd, afterMs.Avd);
		TextColorSetter(afterStatus[(int)DetailStatus.Vit], beforeMs.Vit, afterMs.Vit);
		TextColorSetter(afterStatus[(int)DetailStatus.Brt], beforeMs.BreakThrough, afterMs.BreakThrough);
		TextColorSetter(afterStatus[(int)DetailStatus.Bat], beforeMs.BackAttack, afterMs.BackAttack);
		TextColorSetter(afterStatus[(int)DetailStatus.Lrc], beforeMs.LifeRecovery, afterMs.LifeRecovery);

		// A positive id is resolved through the user item's mstId to its arms entry, which
		// supplies the name.
		if (0 < _tblItemId) {
			var ta = CityDataManager.LoadMstArmsFromId(CityDataManager.LoadTblItemFromId(_tblItemId).mstId);
			armsName.text = ta.name;
		} else {
			if (CityDataManager.Language == Language.English) {
				armsName.text = "Remove the equipement";
			} else {
				armsName.text = "装備をはずす";
			}
		}

		isConnecting = false;

		Open();
	}

	/// <summary>
	/// Colors by direction only. Before 120 and after 150 gives upColor, 150 to 120 gives
	/// downColor, and equal values give equalColor.
	/// </summary>
	void TextColorSetter(Text _t, int _before, int _after)
	{
		if (_before < _after) {
			_t.color = upColor;
		} else if (_before > _after) {
			_t.color = downColor;
		} else {
			_t.color = equalColor;
		}
	}

	/// <summary>
	/// Ignores taps after the first one. The flag is cleared only when SetInfo runs again.
	/// </summary>
	public void ClickButton()
	{
		if (isConnecting) {
			return;
		}
		isConnecting = true;
		udd.DesideArms();
	}
}
