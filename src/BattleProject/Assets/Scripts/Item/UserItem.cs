using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// [概要]	 大分類：Jo 中分類：Tbl_Item
/// [機能] 所持アイテム一覧
/// </summary>
[Serializable]
public class UserItem:CommonJoExtentions
{
	public List<TblItemDto> list;

	/// <summary>
	/// 並び替えて使う一覧（listと同じリスト。JSONにはlistだけを書く）
	/// </summary>
	[IgnoreDataMember]
	public List<TblItemDto> SortList
	{
		get { return list; }
		set { list = value; }
	}
}
