/*
 * Shows what a unit's evolution costs, in items and coins, and either starts the evolution or
 * sends the player to the shop. SetInfo fills the display, and ClickButton repeats the same coin
 * check to pick the route.
 */
using UnityEngine;
using UnityEngine.UI;

public class EvolutionDialog : DialogScale {

	[SerializeField]
	private CityMonsterIcon cmi;
	[SerializeField]
	private Image itemIcon;
	[SerializeField]
	private Text itemVolume;
	[SerializeField]
	private Text coinVolume;

	[SerializeField]
	private UnitDetailDialog udd;
	[SerializeField]
	private ShopDialog sd;
	private TblUnitDto tud;

	public void SetInfo (TblUnitDto _tud)
	{
		this.tud = _tud;
		cmi.SetInfo(_tud);

		MstItemDto item = CityDataManager.LoadMstItemFromInt(3, _tud.unitId);
		itemIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ItemIcon/item_" + item.id);
		// Both amounts come from the rarity table entry for the unit's rarity.
		itemVolume.text = Define.UNIT_RARITY[_tud.rarity].getNeed().ToString();
		coinVolume.text = Define.UNIT_RARITY[_tud.rarity].getCost().ToString();

		// getCost can return null. In that case there is no coin comparison and the text stays
		// uncoloured.
		if (Define.UNIT_RARITY[tud.rarity].getCost() != null && Define.UNIT_RARITY[tud.rarity].getCost() > CityDataManager.User.coin)
		{
			coinVolume.text = Define.TEXT_RED(coinVolume.text);
		}

		this.Open();
	}

	public void ClickButton()
	{
		if (Define.UNIT_RARITY[tud.rarity].getCost() != null && Define.UNIT_RARITY[tud.rarity].getCost() > CityDataManager.User.coin)
		{
			// After the shop closes, the dialog is filled again so the cost colour matches the new
			// coin balance; the action then removes itself.
			sd.SetCloseAction(() =>
			                  {
				this.SetInfo(tud);
				sd.RemoveCloseAction();
			});
			sd.Open(1);
		}
		else
		{
			udd.DoEvolution();
		}
	}
}
