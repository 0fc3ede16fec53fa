/*
 * Fills the confirmation dialog for one shop entry: name, description, quantity, price, payment
 * icon and the amount the player already holds. The holding comes from the item table, with a
 * fallback to user currency fields. Open must run first, because BuyConfirmation uses the stored
 * entry and ShopDialog. The purchase is then sent either to PurchaseManager or back to
 * ShopDialog.Buy.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyConfirmationDialog : DialogScale
{
    public Text title = null;
    public Text price = null;
    public Text value = null;
    public Text nowHaveValue = null;
    public Text des = null;

    public Image icon = null;
    public Image payTypeIcon = null;
    private ShopDto _data;
    private ShopDialog _shopDialog;
    public GameObject PriceWindow;
    public Text priceWText = null;
    public Image priceWImage = null;

    public void Open(ShopDialog shopDialog, ShopDto data, Sprite icon, Sprite payTypeIcon)
    {
        _shopDialog = shopDialog;
        _data = data;
        this.icon.sprite = icon;
        this.payTypeIcon.sprite = payTypeIcon;
        // The separate price window is optional. It is hidden for the Genkin buy type and
        // otherwise shows the price from ShopDialog.GetBuyPrice.
        if (PriceWindow != null)
        {
            if (_data.buyType != (int)BuyType.Genkin)
            {
                PriceWindow.SetActive(true);
                priceWText.text = _shopDialog.GetBuyPrice(_data).ToString();
                priceWImage.sprite = payTypeIcon;
            }
            else
            {
                PriceWindow.SetActive(false);
            }
        }
        value.text = data.buyCount.ToString();
        price.text = data.buyPrice.ToString();
        MstItemDto MstItem = CityDataManager.LoadMstItemFromId(data.itemId);
		title.text = MstItem.name;
        des.text = CityDataManager.GetMstItemDescription(MstItem, null, null);
		TblItemDto tblItem = CityDataManager.LoadTblItemFromMstTypeAndMstId(2, data.itemId);
        if (CityDataManager.Language == Language.English)
        {
            nowHaveValue.text = "Possesion　";
        }
        else
        {
            nowHaveValue.text = "現在の所持数　";
        }
        // When no held-item row is found, item ids 1, 2 and 252 read the user's coin, food and
        // jewel fields. Any other id shows 0.
        if(tblItem == null)
        {
            if (data.itemId == 1)
            {
                nowHaveValue.text += CityDataManager.User.coin.ToString();
            }else if (data.itemId == 2)
            {
                nowHaveValue.text += CityDataManager.User.food.ToString();
            }else if (data.itemId == 252)
            {
                nowHaveValue.text += CityDataManager.User.jewel.ToString();
            }
            else
            {
                nowHaveValue.text += "0";
            }
        }
        else
        {
            nowHaveValue.text += tblItem.volumeCurrent.ToString();
        }
        base.Open();
    }

    public void BuyConfirmation()
    {
		// Item 252 goes through PurchaseManager with sortId - 1 as its index, and the result
		// returns to ShopDialog.PurchaseResult. Every other item uses ShopDialog.Buy.
		if (_data.itemId == 252)
		{

            PurchaseManager.Purchase(_data.sortId - 1, _shopDialog.PurchaseResult);
        }
        else
        {
            _shopDialog.Buy(_data);
        }
    }
}
