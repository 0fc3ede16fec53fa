/*
 * Serializable master item record with id, name, description, three generic int and string fields,
 * and three drop spot and number pairs.
 */
using System;
using UnityEngine;

/// <summary>
/// [概要]	 大分類：Dto 中分類：Mst_Item
/// [機能] アイテムテーブル構造
/// </summary>
[Serializable]
public class MstItemDto:CommonJoExtentions
{
	public int id;
	public string name;
	public string description;
	public int int1;
	public int int2;
	public int int3;
	public int drop_spot_1;
	public int drop_spot_no_1;
	public string string1;
	public int drop_spot_2;
	public int drop_spot_no_2;
	public string string2;
	public int drop_spot_3;
	public int drop_spot_no_3;
	public string string3;
}
