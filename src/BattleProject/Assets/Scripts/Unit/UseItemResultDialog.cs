/*
 * Shows the result of using an item with a sprite supplied by the caller; tud and itemDialog are
 * public fields the caller can fill.
 */
using UnityEngine;
using UnityEngine.UI;

//=============================================================================
// [概要]	 大分類：ダイアログ
//
// [機能] アイテム使用結果通知ダイアログ
//=============================================================================
public class UseItemResultDialog : DialogScale
{
	[SerializeField]
	private Image	icon		= null;
	[HideInInspector]
	public TblUnitDto tud;
	[HideInInspector]
	public ItemDialog itemDialog;

	public override void Initialize()
	{
		base.Initialize();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	public override void CreatePrefab()
	{
		base.CreatePrefab();
	}

	public void SetInfomation( Sprite sprite )
	{
		this.icon.sprite = sprite;
	}
}
