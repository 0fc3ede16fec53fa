/*
 * Lists the items of one ShopType as icons cloned once from a template and reused, and runs a
 * countdown taken from ShopJo.timeLimit. For the Jewel type, when store products and product
 * parameters are present, Reset builds entries from store products that match both a parameter
 * name and a shop entry of the same sortId. Otherwise it uses the shopDtoList entries whose shopId
 * equals the type. Update calls the Reload callback once, when the countdown reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALNEDOR;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class ShopScroll : MonoBehaviour
{
    /// <summary>
    /// Returns true only when the shop has a positive timeLimit, Reload is set and no time is left.
    /// Assigning Timer to itself restarts the setter's base at the current remaining time and
    /// rewrites the label, so each poll refreshes the display.
    /// </summary>
    public bool TimeUpdate()
    {
        Timer = Timer;
		if (ShopJo == null || ShopJo.timeLimit <= 0 || Reload == null || Timer > 0f) 
		{
			return false;
		}
        return true;
    }

	private void Update()
	{
		if (!TimeUpdate ())
		{
			return;
		}
		Reload(ShopJo);
		// Cleared after the call, so it fires once until a caller sets it again.
		Reload = null;
	}

	public ShopJo ShopJo
	{
		get;
		private set;
	}

    public Action<ShopJo> Reload { get; set; }

    [SerializeField]
	private ShopIcon _shopIcon;
	[SerializeField]
	private Transform _content;
    [SerializeField]
    private ShopType _shopType = ShopType.Jewel;

	/// 一つのアイコンだけコピーして使い回す処理。
	private List<ShopIcon> _shopIconList = new List<ShopIcon>();

	/// <summary>
	/// On the first Reset, the content's starting position is recorded so later Resets can return
	/// to it.
	/// </summary>
	private bool _initialize = true;
	private Vector3 _initializePosition = Vector3.zero;
    
    [SerializeField]
    protected Image _selectButton;
    /// <summary>
    /// デフォルトを使用するアイコン
    /// </summary>
    [SerializeField]
    private string[] _defaultIconName;
    /// <summary>
    /// デフォルトを使用するアイコン
    /// </summary>
    private Sprite[] _defaultIcon;
	public Sprite[] DefaultIcon {
		get {
			return _defaultIcon;
		}
	}

    [SerializeField]
    private Text _timerText;
    private float _timer;
    private float _setTime;

    /// <summary>
    /// 残り時間(秒)
    /// </summary>
    public float Timer
    {
        get
        {
            // With no timer label there is no countdown: the getter returns 0 and the setter does
            // nothing.
            if (_timerText == null)
                return 0f;
            // If 60 was set at realtime 100, at 130 this gives 30; from 160 on it gives 0.
            var left = _timer - (Time.realtimeSinceStartup - _setTime);
            return left < 0f ? left = 0f : left;
        }
        private set
        {
            if (_timerText == null)
                return;
            _setTime = Time.realtimeSinceStartup;
            _timer = value;
            if (value <= 0f)
            {
                _timerText.text = "00:00:00";
            }
            else
            {
                // The fraction is dropped, so 3725.9 shows as "01:02:05".
                TimeSpan span = new TimeSpan(0,0,(int)value);

                _timerText.text = span.ToString();
            }
        }
    }

    private int timeLimit;

    public void Reset(ShopDialog shopDialog, ShopJo shopJo, Sprite[] buyTypeIconList)
    {
        if (_selectButton != null)
            _selectButton.color = Color.white;

		if (_initialize) {
			_initialize = false;
			_initializePosition = _content.gameObject.transform.localPosition;
		}
		if (!shopDialog.notScrollPositionInitialize) {
			_content.localPosition = _initializePosition;
		}

        this.ShopJo = shopJo;
        // The countdown restarts only when the limit changes, so a Reset with the same limit keeps
        // it running.
        if (timeLimit != this.ShopJo.timeLimit)
        {
            timeLimit = this.ShopJo.timeLimit;
            Timer = this.ShopJo.timeLimit;
        }

        var resourceIdList = new List<int>();

        if (_defaultIconName != null && _defaultIconName.Length > 0)
        {
            _defaultIcon = new Sprite[_defaultIconName.Length];
            for (int i = 0, n = _defaultIconName.Length; i < n; ++i)
            {
                _defaultIcon[i] = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/Shop/" + _defaultIconName[i], string.Empty);
            }
        }

        // データをマッチした数分設定
        int dataIndex = 0;
        int viewIndex = 0;

		if(_shopType == ShopType.Jewel && PurchaseManager.Products != null && PurchaseManager.Products.Length > 0 && PurchaseManager._instance != null && PurchaseManager._instance.PurchaseProductParameter != null && PurchaseManager._instance.PurchaseProductParameter.Length > 0)
		{
			// The product's position gives the entry id, which is dataIndex + 1.
			for (int n = PurchaseManager.Products.Length; dataIndex < n; ++dataIndex)
			{
				var product = PurchaseManager.Products[dataIndex];

				if(product == null || product.metadata == null || product.metadata.localizedDescription == "Fake description" || product.definition == null || (string.IsNullOrEmpty(product.definition.id) && string.IsNullOrEmpty(product.definition.storeSpecificId)))
					continue;

				var data = new ShopDto();
				data.id = dataIndex + 1;
				data.shopId = 1;
				data.itemId = 252;
				data.sortId = -1;
				data.buyType = 0;
				data.buyPrice = 0;
				data.dailyLimit = -1;
				data.unlockUserLevel = -1;
				data.getCount = 0;

				string buyCountText = string.Empty;

				for (int j = 0, m = PurchaseManager._instance.PurchaseProductParameter.Length; j < m; j++) {

					// A product matches on either its id or its store-specific id; sortId becomes
					// the parameter's position plus one.
					if(product.definition.id == PurchaseManager._instance.PurchaseProductParameter[j].Name || product.definition.storeSpecificId == PurchaseManager._instance.PurchaseProductParameter[j].Name){

						data.sortId = j + 1;
						for (int k = 0, o = ShopJo.shopDtoList.Count; k < o; ++k)
						{
							ShopDto d = ShopJo.shopDtoList[k];
							if (d == null)
							{
								continue;
							}

							// The buy count comes from the shop entry of this type with the same
							// sortId.
							if(d.shopId == (int)_shopType && d.sortId == data.sortId)
							{
								buyCountText = "x" + d.buyCount.ToString();
		                    	break;
							}
						}
						break;
					}
				}

				// A product with no matching parameter or shop entry gets no icon.
				if(string.IsNullOrEmpty(buyCountText))
				{
					continue;
				}

				ShopIcon view = null;
				// When the list is too short or this slot is null, a new clone is made under
				// _content and added to the end of the list.
				if (_shopIconList.Count <= viewIndex || _shopIconList[viewIndex] == null)
				{
					view = _shopIcon.gameObject.Clone<ShopIcon>(_content);
					_shopIconList.Add(view);
				}
				else
				{
					view = _shopIconList[viewIndex];
				}

				view.Reset(shopDialog, ShopJo.tblUserDto,data, buyTypeIconList, _defaultIcon);
				view.volume.text = buyCountText;
				view.price.text = product.metadata.localizedPriceString;
				// Store prices are centered with the buy-type icon hidden; the other branch
				// right-aligns them and shows the icon.
				view.price.alignment = TextAnchor.MiddleCenter;
				view.buyTypeIcon.gameObject.SetActive(false);
				view.gameObject.SetActive(true);

				resourceIdList.Add(data.buyType);
				viewIndex++;
			}
		}
		else
		{
			for (int n = ShopJo.shopDtoList.Count; dataIndex < n; ++dataIndex)
			{
				var data = ShopJo.shopDtoList[dataIndex];
				if (data == null || data.shopId != (int)_shopType)
				{
					continue;
				}

				ShopIcon view = null;
				if (_shopIconList.Count <= viewIndex || _shopIconList[viewIndex] == null)
				{
					view = _shopIcon.gameObject.Clone<ShopIcon>(_content);
					_shopIconList.Add(view);
				}
				else
				{
					view = _shopIconList[viewIndex];
				}

				view.buyTypeIcon.gameObject.SetActive(true);
				view.price.alignment = TextAnchor.MiddleRight;
				view.Reset(shopDialog, ShopJo.tblUserDto, data, buyTypeIconList, _defaultIcon);
				view.gameObject.SetActive(true);

				resourceIdList.Add(data.buyType);
				viewIndex++;
			}
		}

        // Icons left over from a longer earlier list are hidden.
        for (int n = _shopIconList.Count; viewIndex < n; ++viewIndex)
		{
			var view = _shopIconList[viewIndex];
			if (view == null)
			{
				continue;
			}
			view.gameObject.SetActive(false);
		}

		// Duplicates are removed before the dialog gets them, so buy types 0, 0, 2 become 0, 2.
		int[] resourceIdArray = resourceIdList.Distinct().ToArray();
		resourceIdList = new List<int>();
		resourceIdList.AddRange (resourceIdArray);
		shopDialog.UserResourceDisplay(resourceIdList);

        // 更新終わったらアクティブに
        gameObject.SetActive(true);
    }

	/// <summary>
	/// リソースの取得枚数のみを全足しされたアイテムなどにも即座に反映するためのもの
	/// </summary>
	public void IconBuyLayoutUpdate()
	{
		foreach (var icon in _shopIconList)
		{
			if (icon.gameObject != null)
			{
				// Refreshes the buy layout of each icon created so far.
				icon.BuyLayoutUpdate ();
			}
		}
	}

	public void Close(){
        // Reset sets the button white, and Close sets it gray.
        if (_selectButton != null)
            _selectButton.color = Color.gray;
        gameObject.SetActive(false);
    }
}
