/*
 * Runs a seven-tab in-game shop. Each tab's listing is fetched through ShopService, cached in a
 * ShopTab together with the time it arrived, and handed to the ShopScroll at the same index for
 * display. Switching tabs goes through the CurrentTab setter, which closes the other scrolls and
 * calls Reload. Assigning CurrentTab to itself is how the dialog refreshes after item data loads
 * or after a purchase. Purchases check the user's balance in CityDataManager, call the server,
 * update the cached user and item data, and then show a result dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class ShopDialog : DialogPosition
{
    [SerializeField]
    BuyConfirmationDialog buyConfirmationDialog;
    [SerializeField]
    BuyResultDialog buyResultDialog;
    [SerializeField]
    UserResourceNode[] userResourceNode = new UserResourceNode[3];
    [SerializeField]
    private ShopScroll[] _shopScroll;

    [SerializeField]
    GameObject _toggles;

    /// <summary>
    /// ResultBuyItem sets this to true just before the refresh that follows a purchase. Open sets
    /// it back to false, and so does every fresh server fetch in Load and Reload.
    /// </summary>
    [HideInInspector]
    public bool notScrollPositionInitialize = false;

    private Action _closeAction;
    private int _currentTab;

    /// <summary>
    /// Counts the tab loads that have finished during AllLoad; the loading overlay is removed once
    /// this reaches the tab count.
    /// </summary>
    private int loadWaitCount = 0;

    /// <summary>
    /// These icon file names are turned into sprites in Initialize. Both arrays are indexed by
    /// buy-type value, so a slot stays null where its name is empty.
    /// </summary>
    [SerializeField]
    private string[] shopBuyTypeIconListName;
    [SerializeField]
    private Sprite[] shopBuyTypeIconList;

    public Action<int> chengeTabAction;

    [SerializeField]
    TutorialDialog tutorialDialog;

    /// <summary>
    /// Holds one entry per tab, in ShopMenu order. A tab index selects both its entry here and the
    /// ShopScroll at the same position in _shopScroll.
    /// </summary>
    ShopDialog.ShopTab[] _tab = new ShopDialog.ShopTab[] {
        new ShopDialog.ShopTab( ShopId.Jewel),
        new ShopDialog.ShopTab( ShopId.Coin),
        new ShopDialog.ShopTab( ShopId.Food),
        new ShopDialog.ShopTab( ShopId.Item),
        new ShopDialog.ShopTab( ShopId.PvP),
        new ShopDialog.ShopTab(ShopId.Survival),
        new ShopDialog.ShopTab(ShopId.Shard)
    };

    public ShardSaleDialog shardSaleDialog;

    public void AddCloseAction(Action _action)
    {
        // Removing before adding means a handler passed several times is still invoked only once
        // on Close.
        _closeAction -= _action;
        _closeAction += _action;
    }

    public void SetCloseAction(Action _action)
    {
        _closeAction = _action;
    }

    public void RemoveCloseAction()
    {
        _closeAction = null;
    }

    public ShopDialog.ShopTab Tab
    {
        get
        {
            return _tab[this.CurrentTab];
        }
    }

    public ShopId ShopId
    {
        get
        {
            // The tab index plus one, so tab 0 gives (ShopId)1 and tab 5 gives (ShopId)6. Open
            // uses this value to decide whether the toggles are shown.
            return (ShopId)(CurrentTab + 1);
        }
    }


    public int CurrentTab
    {
        get
        {
            return this._currentTab;
        }
        private set
        {
            this._currentTab = value;

			// Listeners get the new index before any scroll is closed or reloaded.
			if (chengeTabAction != null)
				chengeTabAction(_currentTab);
            // Index 6 is the Shard tab in ShopMenu order; selecting it shows the Energy tutorial
            // when one is assigned.
            if (_currentTab == 6
                && tutorialDialog != null)
            {
                tutorialDialog.SetInfo(TutorialType.Energy);
            }
            // Closes every scroll except the selected one; null slots are skipped.
            for (int i = 0, count = _shopScroll.Length; i < count; i++)
            {
                ShopScroll shopScroll = _shopScroll[i];
                if (shopScroll == null
                    || this._currentTab == i)
                {
                    continue;
                }
                shopScroll.Close();
            }
            // Passing the cached listing lets Reload reuse it unless it is missing or expired.
            this.Reload(this.Tab.ShopJo);
        }
    }

    /// <summary>
    /// 全てのショップを読み込む
    /// </summary>
    public void AllLoad()
    {
        // Reset here so the overlay created next is removed only after all seven tabs have
        // reported back through LoadFinish.
        loadWaitCount = 0;
        LoadingServiceCanvas.Create();
        for (int i = 0, count = _tab.Length; i < count; i++)
        {
            // _shopScroll needs at least as many entries as _tab, because each index is used on
            // both arrays.
            this.Load(_shopScroll[i], _tab[i].ShopJo, LoadFinish, _tab[i]);
        }
    }

    /// <summary>
    /// 指定したショップを読み込む
    /// </summary>
    private void Load(ShopScroll shopScroll, ShopJo shopJo, Action finishAction, ShopDialog.ShopTab Tab)
    {
        // Storing the listing in the tab also restarts its Timer, so expiry is measured from this
        // moment.
        Action<ShopJo> success = delegate (ShopJo jo) {
            Tab.ShopJo = jo;
            shopScroll.Reset(this, Tab.ShopJo, shopBuyTypeIconList);
            shopScroll.Reload = Reload;
			if (finishAction != null)
				finishAction();
        };
        // The listing is fetched again when it is null, or when its timeLimit is not -1 and has
        // elapsed (&& binds before ||). Example: with timeLimit 60 and 75 seconds since it was
        // stored, Timer 75 >= 60, so the server is asked again. A timeLimit of -1 never expires.
        if (shopJo == null || shopJo.timeLimit != -1 && shopJo.timeLimit <= Tab.Timer)
        {
            ShopService.LoadShop(Tab.ShopId, delegate (ShopJo s) {
                Action result = delegate () {
                    success(s);
                    notScrollPositionInitialize = false;
                };
                // For the Jewel tab, the listing is applied only after PurchaseManager finishes
                // initializing. Both success and failure continue, so a store error does not stop
                // the listing from showing.
                if(Tab.ShopId == global::ShopId.Jewel && PurchaseManager._instance != null)
                {
                    PurchaseManager._instance.Initialize((IStoreController controller, IExtensionProvider extensions) => {
                        result();
                    }, (InitializationFailureReason error) => {
                        result();
                    });
                }else
                {
                    result();
                }
            }, delegate () {
                // On failure, only a log line is written; neither success nor finishAction is
                // called.
                Debug.Log("LoadShop Failure");
            });
        } else {
            success(shopJo);
        }
    }

    /// <summary>
    /// ロード処理が二つ以上ある場合、ローディング表記を残し続ける為に用いる
    /// </summary>
    private void LoadFinish()
    {
        // Called once per successful tab load; with seven tabs, the overlay goes away on the
        // seventh call.
        loadWaitCount++;
        if(loadWaitCount >= _tab.Length)
        {
            LoadingServiceCanvas.Destroy();
        }
    }

    /// <summary>
    /// 指定したショップをリロードする(Jsonをロード)
    /// </summary>
    /// <param name="shopJo"></param>
    private void Reload(ShopJo shopJo)
    {
        // Unlike Load, this writes into whichever tab and scroll are current when the callback
        // runs.
        Action<ShopJo> success = delegate (ShopJo jo) {
            Tab.ShopJo = jo;
            _shopScroll[CurrentTab].Reset(this, Tab.ShopJo, shopBuyTypeIconList);
            _shopScroll[CurrentTab].Reload = Reload;
            // Destroy also runs on the cached path, where no overlay was created by this method.
            LoadingServiceCanvas.Destroy();
        };
        // Uses the same expiry rule as Load: refetch when the listing is null, or when it has a
        // limit other than -1 that Timer has reached.
        if (shopJo == null || shopJo.timeLimit != -1 && shopJo.timeLimit <= Tab.Timer)
        {
            LoadingServiceCanvas.Create();
            ShopService.LoadShop(Tab.ShopId, delegate (ShopJo s) {
                success(s);
                notScrollPositionInitialize = false;
            }, delegate () {
                Debug.Log("LoadShop Failure");
            });
        }
        else
        {
            success(shopJo);
        }
    }


    public ShopScroll CurrentShopScroll
    {
        get
        {
            return _shopScroll[CurrentTab];
        }
    }

	public void Open(int tab)
    {
        // Cleared first, so the reload triggered by assigning CurrentTab below runs with the flag
        // false.
        this.notScrollPositionInitialize = false;
        base.Open();
        this.CurrentTab = tab;
        // Master items load first; SuccessLoadMstItem then loads the user's items, and
        // SuccessLoadTblItem re-applies the tab. The tab is therefore reloaded once here and again
        // when both loads succeed.
        ShopService.LoadMstItem(SuccessLoadMstItem, delegate() {
            Debug.Log("LoadMstItem Failure");
        });

        // Hides the tab toggles when opening on the PvP or Survival shop and shows them for any
        // other shop.
        switch (ShopId)
        {
            case ShopId.PvP:
            case ShopId.Survival:
                _toggles.gameObject.SetActive(false);
                break;
            default:
                _toggles.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// データロード含めた初期化
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        if (shopBuyTypeIconListName != null
            && shopBuyTypeIconListName.Length > 0)
        {
            // Rebuilds the sprite array at the length of the name list; an empty name leaves its
            // slot null.
            shopBuyTypeIconList = new Sprite[shopBuyTypeIconListName.Length];
            for (int i = 0, count = shopBuyTypeIconListName.Length; i < count; i++)
            {
                if (string.IsNullOrEmpty(shopBuyTypeIconListName[i]) == false)
                    shopBuyTypeIconList[i] = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/Common/" + shopBuyTypeIconListName[i], string.Empty);
            }
        }
    }

    /// <summary>
    /// Itemマスターロードできたらしばらくしてこのメソッドに飛んでくる
    /// </summary>
    private void SuccessLoadMstItem(MstItem mstItem)
    {
        CityDataManager.mstItem = mstItem;
        ShopService.LoadTblItem(SuccessLoadTblItem, delegate() {
            Debug.Log("LoadTblItem Failure");
        });
    }

    /// <summary>
    /// Itemテーブルロードできたらしばらくしてこのメソッドに飛んでくる
    /// </summary>
    private void SuccessLoadTblItem(UserItem userItem)
    {
        CityDataManager.tblItem = userItem;
        // Assigning the tab to itself re-runs the setter, rebuilding the current tab now that item
        // data is in CityDataManager.
        this.CurrentTab = this.CurrentTab;
    }

    /// <summary>
    /// ショップアイコンを押したときに飛んでくる
    /// </summary>
    public void ClickIcon(ShopDto data, Sprite icon, Sprite buyTypeIcon)
    {
        buyConfirmationDialog.Open(this, data, icon, buyTypeIcon);
        // Alignment and icon visibility are reset here because OpenBuyConfirmationDialog may have
        // centred the price and hidden the pay-type icon on an earlier opening.
        buyConfirmationDialog.price.alignment = TextAnchor.MiddleRight;
        if (buyConfirmationDialog.payTypeIcon.gameObject.activeSelf == false)
        {
            buyConfirmationDialog.payTypeIcon.gameObject.SetActive(true);
        }
    }

    public void OpenBuyConfirmationDialog(ShopDto data, Sprite icon, Sprite buyTypeIcon, string valueText, string priceText, bool visiblePayTypeIcon = false)
    {
        buyConfirmationDialog.Open(this, data, icon, buyTypeIcon);
        buyConfirmationDialog.value.text = valueText;
        buyConfirmationDialog.price.text = priceText;
        buyConfirmationDialog.price.alignment = TextAnchor.MiddleCenter;
        if(buyConfirmationDialog.payTypeIcon.gameObject.activeSelf != visiblePayTypeIcon)
        {
            buyConfirmationDialog.payTypeIcon.gameObject.SetActive(visiblePayTypeIcon);
        }
    }

    /// <summary>
    /// アイテムを買う
    /// </summary>
    public void Buy(ShopDto data)
    {
        // Only an affordable item reaches the server; otherwise an error is logged.
        if (CheckBuyPrice(data) == true)
        {
            BuyItemServer(data);
        }else
        {
            Debug.LogError("通貨が足りない！");
            switch ((BuyType)data.buyType)
            {
                case BuyType.Genkin:

                    break;
                case BuyType.Jewel:

                    break;
                case BuyType.Coin:

                    break;
                case BuyType.Survival:

                    break;
                case BuyType.PvP:

                    break;
                case BuyType.Shard:

                    break;
            }
        }
    }

    /// <summary>
    /// 指定アイテムの購入が可能化チェック
    /// </summary>
    public bool CheckBuyPrice(ShopDto data)
    {
        // Compares the user's balance in the item's currency with buyPrice, and an equal amount
        // counts as affordable: 100 jewels against a price of 100 returns true. Genkin always
        // passes, and an unlisted buy type returns false.
        switch ((BuyType)data.buyType)
        {
            case BuyType.Genkin:
                return true;

            case BuyType.Jewel:
                return CityDataManager.User.jewel >= data.buyPrice;

            case BuyType.Coin:
                return CityDataManager.User.coin >= data.buyPrice;
            case BuyType.Survival:
                return CityDataManager.User.survivalCoin >= data.buyPrice;
            case BuyType.PvP:
                return CityDataManager.User.pvpCoin >= data.buyPrice;
            case BuyType.Shard:
                return CityDataManager.User.shardCoin >= data.buyPrice;
        }
        return false;
    }

    /// <summary>
    /// 今の価格
    /// </summary>
    public int GetBuyPrice(ShopDto data)
    {
		return GetBuyPrice((BuyType)data.buyType);
    }

    /// <summary>
    /// Returns the user's current balance for the buy type, not an item price; Genkin and unlisted
    /// types give 0.
    /// </summary>
    public int GetBuyPrice(BuyType buyType)
    {
        switch (buyType)
        {
            case BuyType.Genkin:
                return 0;

            case BuyType.Jewel:
                return CityDataManager.User.jewel;

            case BuyType.Coin:
                return CityDataManager.User.coin;
            case BuyType.Survival:
                return CityDataManager.User.survivalCoin;
            case BuyType.PvP:
                return CityDataManager.User.pvpCoin;
            case BuyType.Shard:
                return CityDataManager.User.shardCoin;
        }
        return 0;
    }

    /// <summary>
    /// アイテムを買うリクエスト発行
    /// </summary>
    public void BuyItemServer(ShopDto data)
    {
        // Only the item id is sent; ResultBuyItem reads the updated user, shop and item data from
        // the response.
        Service.Execute<UserShopJo>(ServiceAuthor.Belravel, Belravel.BuyItem, new int?[] { data.id }, null, null, delegate(UserShopJo r) {
            ResultBuyItem(r, data);
        }, delegate() {
            Debug.Log("Failure");
        });
    }

	private void ResultBuyItem(UserShopJo userShopJo, ShopDto data) {
		// A dailyBuyCount of -1000 is copied into getCount and skips every cached-data update. Any
		// other response counts one more purchase and applies the returned user data.
		if (userShopJo.dailyBuyCount == -1000)
		{
			data.getCount = userShopJo.dailyBuyCount;
		}
		else
		{
			++data.getCount;
			CityDataManager.UpdateTblUser(userShopJo.tblUserDto);
			// Item ids -1, 1 and 2 skip the item-table update. Any other id needs the response's
			// item, and a null item is only logged.
			if (userShopJo.shop.itemId != -1 && userShopJo.shop.itemId != 1 && userShopJo.shop.itemId != 2)
			{
				if (userShopJo.item != null)
				{
					CityDataManager.UpdateTblItem(userShopJo.item);
				}
				else
				{
					Debug.LogError("Itemがnull");
				}
			}
		}


        buyResultDialog.Open(this, data);

		// Set before UpdateElements so the refresh it triggers runs with the flag true.
		this.notScrollPositionInitialize = true;
        this.UpdateElements();
	}

    public void UpdateElements()
    {
      // Assigning the tab to itself re-runs the setter, which closes the other scrolls and reloads
      // the current one.
      this.CurrentTab = this.CurrentTab;

      // Calls IconBuyLayoutUpdate on every scroll, including the ones the setter has just closed.
      foreach (var i in _shopScroll)
      {
        i.IconBuyLayoutUpdate();
      }
    }

    public void PurchaseResult(bool success, string errer)
    {
        if (success == false)
            return;

        // The one-entry list {0} fills the first resource node for buy type 0 and hides the
        // others.
        List<int> buyTypes = new List<int>();
        buyTypes.Add(0);
        UserResourceDisplay(buyTypes);
    }

	public Sprite GetProductSprite(ShopDto data)
    {

        // Item, PvP, Survival and Shard products load their icon by itemId, so itemId 15 loads
        // item_15. Other shops use the current scroll's DefaultIcon by a 1-based sortId, so sortId
        // 1 takes index 0.
        if (data.shopId == (int)ShopId.Item 
            || data.shopId == (int)ShopId.PvP 
            || data.shopId == (int)ShopId.Survival
            || data.shopId == (int)ShopId.Shard)
        {
            return Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ItemIcon/item_" + data.itemId, string.Empty);
        }

		return CurrentShopScroll.DefaultIcon[data.sortId - 1];

	}

    public void ClickTab(int index)
    {
        CurrentTab = index;
    }

    public void UserResourceDisplay(List<int> buyTypes)
    {
        int i;
        // Fills nodes in order up to the shorter of the two lengths. A Genkin entry shows the
        // jewel balance with icon slot 2; other entries show the balance and icon for their own
        // type. Example: two types and three nodes fill nodes 0 and 1.
        for(i=0; i < buyTypes.Count && i < userResourceNode.Length; i++)
         {
            if (userResourceNode == null
                || userResourceNode.Length <= i)
            {
                continue;
            }
            userResourceNode[i].gameObject.SetActive(true);
            userResourceNode[i].SetInfo(buyTypes[i] != (int)BuyType.Genkin ? GetBuyPrice((BuyType)buyTypes[i]).ToString() : GetBuyPrice(BuyType.Jewel).ToString(), buyTypes[i] != (int)BuyType.Genkin ? shopBuyTypeIconList[buyTypes[i]] : shopBuyTypeIconList[2]);
        }
        // Continues from where the first loop stopped and hides the remaining nodes; in the
        // example above, node 2 is hidden.
        for( ; i < userResourceNode.Length; i++)
        {
            if (userResourceNode == null
                || userResourceNode.Length <= i)
            {
                continue;
            }
            userResourceNode[i].gameObject.SetActive(false);
        }
    }

	public override void Close()
	{
		base.Close();
		// Close handlers run only after base.Close has returned.
		if (_closeAction != null)
		{
			_closeAction();
		}
    }

    public void ChengeTabActionSet(Action<int> action)
    {
		// Uses the same remove-then-add pattern as AddCloseAction, so a handler is never
		// registered twice.
		chengeTabAction -= action;
		chengeTabAction += action;
    }

    // タブの番号（Openの引数）
    public enum ShopMenu
    {
        Jewel,
        Coin,
        Food,
        Item,
        PvP,
        Survival,
        Shard,
    }

    public class ShopTab
    {
        /// <summary>
        /// Holds the Time.realtimeSinceStartup value of the last ShopJo assignment; Timer is
        /// measured from it.
        /// </summary>
        private float _timer = 0f;
        private ShopJo _shopJo;

        public ShopTab(ShopId shopId)
        {
            this.ShopId = shopId;
        }
        
        public ShopId ShopId { get; private set; }

        public ShopJo ShopJo
        {
            get
            {
                return this._shopJo;
            }
            set
            {
                // Every assignment restamps the time, even when Load or Reload set a cached
                // listing back, so the expiry window restarts each time the listing is reused.
                this.Timer = Time.realtimeSinceStartup;
                this._shopJo = value;
            }
        }

        public float Timer
        {
            get
            {
                // Seconds since the listing was last stored, in real time that Time.timeScale does
                // not affect. Before any assignment, it is the time since startup.
                var t = Time.realtimeSinceStartup;
                return t - this._timer;
            }
            private set
            {
                this._timer = value;
            }
        }
    }
}
