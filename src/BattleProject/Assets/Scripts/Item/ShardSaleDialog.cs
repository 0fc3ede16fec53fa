/*
 * Dialog for selling shards in a chosen quantity. SetInfo shows the icon, the owned count and a
 * slider whose maximum is the owned count. The unit price is the rarity of the unit referenced by
 * int2 times Define.SHARD_PRICE_PER_RARITY. Arrow buttons and the slider both set `count` and
 * refresh the labels. The sale button sends the item id and count; on success it updates the local
 * item table, runs the end callback or rebuilds `_id`, and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

//=============================================================================
// [概要]	 大分類：ダイアログポップアップ 中分類：かけら売却ダイアログ 小分類；
// [機能]
//=============================================================================
public class ShardSaleDialog : DialogScale
{
	// Inspector
	[SerializeField] private Image icon = null;
	[SerializeField] private Text possesion = null;
	[SerializeField] private Text price = null;
	[SerializeField] private Text volume = null;
	[SerializeField] private Slider slider = null;
	[SerializeField] private Text coinNum = null;
	[SerializeField] private Text shardCoin = null;
	[SerializeField] private ItemDialog _id = null;

	// 内部変数
	private Action saleEndAction;
	private MstItemDto mid;
	private TblItemDto tid;
	private int count;
	private int onePrice;
	/// <summary>
	/// Blocks repeated sale requests while one is pending; reset in the success callback.
	/// </summary>
	private bool isConnecting;

	public void SetInfo( MstItemDto _mid , TblItemDto _tid , Action _saleEndAction = null )
	{
		mid = _mid;
		tid = _tid;
		saleEndAction = _saleEndAction;
		isConnecting = false;

		icon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ItemIcon/item_" + _mid.id, string.Empty);

		if (CityDataManager.Language == Language.English)
		{
			possesion.text = "Number of possesseion " + _tid.volumeCurrent;
		}
		else
		{
			possesion.text = "現在の所持数 " + _tid.volumeCurrent;
		}
		count = 1;
		slider.value = 1;
		slider.maxValue = _tid.volumeCurrent;
		volume.text = "1/" + _tid.volumeCurrent;

		MstUnitDto unit = CityDataManager.LoadMstUnitFromId( mid.int2 );
        MstUnitBaseDto unitBase = CityDataManager.LoadMstUnitBaseFromId( unit.unitBaseId );

		// For example, a rarity 3 unit sells for three times SHARD_PRICE_PER_RARITY per shard.
		onePrice = unitBase.rare * Define.SHARD_PRICE_PER_RARITY;
		price.text = onePrice.ToString();
		coinNum.text = "+" + onePrice;

		shardCoin.text = CityDataManager.User.shardCoin.ToString();

		Open();
	}

	// 矢印ボタン
	public void ClickArrow( int _add )
	{
		// Keeps `count` within 1 to volumeCurrent; from count 1 a step of -1 gives 0 and is
		// ignored.
		if( count + _add > tid.volumeCurrent || count + _add < 1 )
		{
			return;
		}

		count += _add;
		slider.value = count;

		UpdateDisp();
	}

	// スライダーを操作
	public void UpdateSlider()
	{
		// The cast truncates the slider's float value toward zero.
		count = (int)slider.value;

		UpdateDisp();
	}

	// 現在値の更新
	private void UpdateDisp()
	{
		volume.text = count + "/" + tid.volumeCurrent;
		// Shows the total coins, for example count 4 at price 30 shows "+120".
		coinNum.text = "+" + ( count * onePrice );
	}

	// クリック
	public void ClickButton()
	{
		if( isConnecting )
			return;

		isConnecting = true;

		// Request parameters are the item record id and the chosen count.
		Service.Execute<TblItemDto>(ServiceAuthor.Cytevel, Cytevel.SaleShard, new int?[] { tid.id , count }, null, null,true,
										(r) =>
										{
											isConnecting = false;
											if( r != null )
											{
											    // A null reply skips the table update but still runs
											    // the end action and closes.
											    CityDataManager.UpdateTblItem( r );
											}
											if( saleEndAction != null )
											{
												saleEndAction();
											}
											else
											{
												_id.CreatePrefab();
											}

											Close();
										},
										() =>
										{
											Debug.LogError("Error");
										});
	}

}
