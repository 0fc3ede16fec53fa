using System;
using UnityEngine;

/// <summary>
/// [概要]	 大分類：Dto 中分類：Tbl_Item
/// [機能] アイテムテーブル構造
/// </summary>
[Serializable]
public class TblItemDto : CommonJoExtentions
{
	public int id;
	public int userId;
	public int mstType;
	public int mstId;
	public int volumeCurrent;
	public int volumeMax;
	public DateTime updateDatetime;
}
