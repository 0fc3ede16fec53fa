/*
 * Holds two static item data sets, mstItem and userItem, whose setters are private to this class.
 */
using UnityEngine;

//=============================================================================
// [概要]	 大分類：アイテム 中分類：アイテム操作
// [機能]
//=============================================================================
public class ItemManager : MonoBehaviour
{	
	public static MstItem mstItem{ get; private set; }
	public static UserItem userItem{ get; private set; }

	void Start () {
	
	}
	

	void Update () {
	
	}
}
