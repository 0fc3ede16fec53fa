using System;

/// <summary>
/// ショップの読み込みと、ショップで使うアイテムのマスタ・所持数の読み込み
/// </summary>
public static class ShopService
{
	/// <summary>shopId のショップの商品一覧</summary>
	public static void LoadShop(ShopId shopId, Action<ShopJo> success, Action failure)
	{
		ServiceAuthor author = ServiceAuthor.Belravel;
		Enum product = Belravel.LoadShop;
		int?[] integers = new int?[] { (int)shopId };
		Service.Execute<ShopJo>(author, product, integers, null, null, success, failure);
	}

	public static void LoadMstItem(Action<MstItem> success, Action failure)
	{
		ServiceAuthor author = ServiceAuthor.Belravel;
		Enum product = Belravel.LoadMstItem;
		Service.Execute<MstItem>(author, product, null, null, null, success, failure);
	}

	public static void LoadTblItem(Action<UserItem> success, Action failure)
	{
		ServiceAuthor author = ServiceAuthor.Belravel;
		Enum product = Belravel.LoadTblItem;
		Service.Execute<UserItem>(author, product, null, null, null, success, failure);
	}
}
