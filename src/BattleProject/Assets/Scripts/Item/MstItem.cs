using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// [概要]	 大分類：Mst 中分類：Item
/// [機能] アイテムリスト
/// </summary>
[Serializable]
public class MstItem:CommonJoExtentions
{
	public List<MstItemDto> list;
}
