/*
 * Drives one shop entry. Reset binds a ShopDto to its dialog and user, fills in the title, count,
 * price and sprites, then calls BuyLayoutUpdate. BuyLayoutUpdate sets the lock, sold-out and
 * button state and caches whether the dialog reports the price payable. OnClick reads that cached
 * flag, so Reset must run before any click. OnClick then opens the dialog's page 0, a purchase
 * confirmation or a shard sale offer, or calls the dialog's ClickIcon.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ShopIcon : MonoBehaviour
{
	public Image icon;
	public Image buyTypeIcon;
	public Text shopTitle;
	public Text price;
	public Button button;
	public Text unlock;
	public Text volume;
	public Image value;
	public GameObject soldOut;
	public ShopDto Data { get; private set; }

    private ShopDialog _shopDialog;
    private TblUserDto _user;
	/// <summary>
	/// Tint for the button image while the entry can't be bought: half-transparent black.
	/// </summary>
	private Color alphaColor = new Color(0f,0f,0f,0.5f);
	/// <summary>
	/// Result of the last CheckBuyPrice; OnClick reads it on the shard route instead of asking
	/// again.
	/// </summary>
	private bool _buyAble;

	public void Reset(ShopDialog shopDialog,TblUserDto user, ShopDto data, Sprite[] buyTypeIconList, Sprite[] defaultIscon)
    {
        Data = data;
        _shopDialog = shopDialog;
        _user = user;

		if (CityDataManager.mstItem != null) {
			if (Data.itemId < 1) {
				shopTitle.text = "アイテムIDが1以下";
			} else {
				shopTitle.text = CityDataManager.LoadMstItemFromId (Data.itemId).name.ToString ();
			}
		} else {
			Debug.Log ("CityDataManager.mstItemがNull");
		}
		if(Data.dailyLimit == -1){
			value.gameObject.SetActive(true);
			volume.text = "×"+Data.buyCount.ToString();
		}else{
			value.gameObject.SetActive(true);
			volume.text = "×"+Data.buyCount.ToString();
		}
		price.text = Data.buyPrice.ToString();

		try {
			// Shop ids 4 to 7 load an item icon from Resources by item id; any other shop picks a
			// bundled sprite by sort order.
			if (Data.shopId == 4 || Data.shopId == 5 || Data.shopId == 6 || Data.shopId == 7)
			{
				icon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ItemIcon/item_" + Data.itemId, string.Empty);
			}
			// 課金アイテムなら、ローカルのアイコン画像を設定
			else
			{
				// sortId counts from 1, so sortId 1 reads defaultIscon[0].
				icon.sprite = defaultIscon[Data.sortId -1];
			}
			buyTypeIcon.sprite = buyTypeIconList[Data.buyType];
			// A null entry in the list hides the currency icon and moves the price to its parent's
			// origin.
			if (!buyTypeIcon.sprite) {
				buyTypeIcon.enabled = false;
				price.gameObject.transform.localPosition = Vector3.zero;
			}
		} catch {
			Debug.Log ("not find sprite ");
		}
        BuyLayoutUpdate();
    }

	public void BuyLayoutUpdate()
	{
		bool buyAble = _shopDialog.CheckBuyPrice(Data);
		_buyAble = buyAble;

		soldOut.SetActive (false);
		if (_user == null) 
		{
			Debug.Log ("CityDataManager.userがNull");
		}
		else if (_user.level >= Data.unlockUserLevel) 
		{
			unlock.transform.parent.gameObject.SetActive (false);
			if(Data.buyType != 0)
			{
				// Only a positive dailyLimit can sell out: limit 3 with getCount 3 shows sold out,
				// while 0 or -1 never does.
				if(Data.dailyLimit > 0 && Data.dailyLimit <= Data.getCount)
				{

					soldOut.SetActive (true);
					button.interactable = false;
					button.image.color = alphaColor;
				}else{

					button.interactable = true;
					button.image.color = Color.clear;
				}
			}else{

				button.interactable = true;
				button.image.color = Color.clear;
			}
		}
		else
		{
			unlock.text = "Lv." + Data.unlockUserLevel.ToString ();
			unlock.transform.parent.gameObject.SetActive (true);
			button.interactable = false;
			button.image.color = alphaColor;
		}

		// The price is coloured by affordability even when the entry is locked or sold out.
		price.color = buyAble ? Color.white : Color.red;
	}
	
  
    /// <summary>
    /// クリック言う別のセット
    /// </summary>
    public void OnClick()
    {
        BuyType buyType = (BuyType)Data.buyType;
        if (buyType == BuyType.Jewel && !_shopDialog.CheckBuyPrice(Data))
        {
            _shopDialog.Open(0);
        }
        else if (buyType == 0)
        {
            _shopDialog.OpenBuyConfirmationDialog(Data, icon.sprite, buyTypeIcon.sprite, volume.text, price.text, false);
        }
        else if (buyType == BuyType.Shard && !_buyAble && _shopDialog.shardSaleDialog != null)
        {
            // The callback runs only when no shard item can be offered, so the normal selection
            // still happens.
            OpenShadeDialog(() => {
                _shopDialog.ClickIcon(Data, icon.sprite, buyTypeIcon.sprite);
            });
        }
        else
        {
            // 選択してるアイコンをセット
            _shopDialog.ClickIcon(Data, icon.sprite, buyTypeIcon.sprite);
        }
    }

    private void OpenShadeDialog(System.Action failerAction)
    {
        if (CityDataManager.tblItem.list.Count <= 0)
        {
            if (failerAction != null)
            {
                failerAction();
            }
            return;
        }

        List<TblItemDto> itemList = CityDataManager.tblItem.SortList;
        int bestIndex = -1;
        int bestVolume = -1;
        for (int i = 0, n = itemList.Count; i < n; ++i)
        {
            TblItemDto item = itemList[i];
            // Candidates are held items of mstType 2 whose master int1 is 3; the strict
            // greater-than below keeps the first of equal volumes in SortList order.
            if (item == null || item.mstType != 2)
            {
                continue;
            }
            MstItemDto mstItem = CityDataManager.LoadMstItemFromId(item.mstId);
            if (mstItem == null || mstItem.int1 != 3)
            {
                continue;
            }
            if (item.volumeCurrent > bestVolume)
            {
                bestVolume = item.volumeCurrent;
                bestIndex = i;
            }
        }

        // bestVolume must exceed 0, so a matching item with none held still falls back.
        if (bestIndex >= 0 && bestVolume > 0)
        {
            MstItemDto bestMstItem = CityDataManager.LoadMstItemFromId(itemList[bestIndex].mstId);
            if (bestMstItem != null)
            {
                _shopDialog.shardSaleDialog.SetInfo(bestMstItem, itemList[bestIndex], _shopDialog.UpdateElements);
                return;
            }
        }

        if (failerAction != null)
        {
            failerAction();
        }
    }
}
