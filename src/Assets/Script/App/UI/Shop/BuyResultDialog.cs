/*
 * Shows the outcome of a shop purchase. A getCount of -1000 selects the failure panel with a fixed
 * message, and any other value shows the bought item's icon, name and quantity. The entry is
 * stored so that Close can react to the same failure case.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyResultDialog : DialogScale
{
    [SerializeField]
    Text title;
    [SerializeField]
    Text value;
    [SerializeField]
    Image icon;
    [SerializeField]
    Text errer;

	[SerializeField]
	GameObject success;
	[SerializeField]
	GameObject failure;

	private ShopDialog _shopDialog;
	private ShopDto _data;

    public void Open(ShopDialog shopDialog, ShopDto data)
    {
		_shopDialog = shopDialog;
		_data = data;

		if (_data.getCount == -1000)
		{
			failure.SetActive(true);
			success.SetActive(false);

			errer.text = "ショップの内容が更新されたため、アイテムを購入できませんでした。";
		}
		else
		{
			failure.SetActive(false);
			success.SetActive(true);

			icon.sprite = shopDialog.GetProductSprite(data);
			MstItemDto MstItem = CityDataManager.LoadMstItemFromId(data.itemId);
			// The title text is optional, and it is filled only when it is assigned.
			if (title)
			{
				title.text = MstItem.name + "を購入しました。";
			}
			value.text = data.buyCount.ToString();
		}
        
        base.Open();
    }

	public override void Close()
	{
		base.Close();

		// After a failure, closing this dialog also closes the owning ShopDialog.
		if (_data.getCount == -1000)
		{
			_shopDialog.Close();
		}
	}
}
