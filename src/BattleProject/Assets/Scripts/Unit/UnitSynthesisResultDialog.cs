/*
 * Shows a synthesis result by loading the monster icon for the unit's base id, reached through the
 * unit master record. The overrides only forward to the base class.
 */
using UnityEngine;
using UnityEngine.UI;

//=============================================================================
// [概要]	 大分類：ダイアログ
//
// [機能] 合成結果通知ダイアログ
//=============================================================================
public class UnitSynthesisResultDialog : DialogScale
{
	//-------------------------------------------------------------------------
	// SerializeField参照
	//-------------------------------------------------------------------------
	[SerializeField]
	private Text	title		= null;
	[SerializeField]
	private Image	icon		= null;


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

	public void SetInfomation( TblUnitDto data )
	{
		MstUnitDto _mud = CityDataManager.LoadMstUnitFromId(data.unitId);
		MstUnitBaseDto _mubd = CityDataManager.LoadMstUnitBaseFromId(_mud.unitBaseId);

		this.icon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/MonsterIcon/monster_" + _mubd.id, string.Empty);
	}
}
