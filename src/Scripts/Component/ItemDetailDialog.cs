/*
 * Shows a detail popup for an item, unit, ability, weapon or enemy. It fills a left panel and, for
 * items that turn into something else, a right panel. SetInfo or SetInfoEnemy fills the texts from
 * CityDataManager's master and owned-item tables, narrows the dialog to minX and calls Open. When
 * opening finishes, OpenComplete reads isOpenRight and tweens the width out to maxX to reveal the
 * right panel. mstType and mstId are kept from the last SetInfo so that SearchItemDialogOpen can
 * look up where to get that item.
 */
using UnityEngine;
using uTools;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

public class ItemDetailDialog : DialogScale
{
	#region SerializeField

	/// <summary>
	/// Width tween played on the same dialog object that rect points at, so SetInfo's width reset
	/// and this tween act on one RectTransform.
	/// </summary>
	[SerializeField]
	uTools.uTweenSizeDelta		tween;
	[SerializeField]
	RectTransform				rect;
	[SerializeField]
	ObtainItemIcon				leftItem;
	[SerializeField]
	ObtainItemIcon				rightItem;
	[SerializeField]
	Text						leftName;
	[SerializeField]
	Text						rightName;
	[SerializeField]
	Text						leftDes;
	[SerializeField]
	Text						rightDes;
	[SerializeField]
	Text						leftVolume;
	[SerializeField]
	Text						rightVolume;
	[SerializeField]
	SearchItemDialog			searchItemDialog;
	[SerializeField]
	GameObject					searchItemObject;

	#endregion

	#region Menber

	/// <summary>
	/// Set by each SetInfo variant and read only in OpenComplete; it is true only for item entries
	/// whose int1 names a unit, ability or weapon type.
	/// </summary>
	bool isOpenRight = false;
	/// <summary>
	/// Remembered for SearchItemDialogOpen, which acts only when this holds the item type.
	/// </summary>
	int mstType;
	int mstId;

	#endregion

	#region Property

	/// <summary>
	/// Collapsed and expanded dialog widths in sizeDelta units; the height is always kept as it is.
	/// </summary>
	private float minX{ get{ return 230f; } }
	private float maxX{ get{ return 440f; } }

	#endregion

	#region Method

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

	protected override void Reset()
	{
		base.Reset();

		// Editor-time wiring by child path; searchItemDialog and searchItemObject are not looked
		// up here and must be assigned by hand.
		tween = transform.FindDeep("ItemDetail/Dialog").GetComponent<uTools.uTweenSizeDelta>();
		rect = transform.FindDeep("ItemDetail/Dialog").GetComponent<RectTransform>();
		leftItem = transform.FindDeep("Left/ObtainItemIcon").GetComponent<ObtainItemIcon>();
		rightItem = transform.FindDeep("Right/ObtainItemIcon").GetComponent<ObtainItemIcon>();
		leftName = transform.FindDeep("Left/Frame/Name").GetComponent<Text>();
		rightName = transform.FindDeep("Right/Frame/Name").GetComponent<Text>();
		leftDes = transform.FindDeep("Left/Frame/Des").GetComponent<Text>();
		rightDes = transform.FindDeep("Right/Frame/Des").GetComponent<Text>();
		leftVolume = transform.FindDeep("PossessionVolume").GetComponent<Text>();
		rightVolume = transform.FindDeep("NeedVolume").GetComponent<Text>();
	}

	protected override void CloseComplete()
	{
		// Stops the width tween so a closed dialog is not left animating.
		tween.Pause ();
		base.CloseComplete();
	}

	protected override void OpenComplete()
	{
		base.OpenComplete();

		// The width grows only after the open animation finishes, starting from minX, which
		// matches the width SetInfo already applied.
		if (isOpenRight) {
			tween.from = new Vector2 (minX, rect.sizeDelta.y);
			tween.to = new Vector2 (maxX, rect.sizeDelta.y);
			tween.RePlay (PlayDirection.Forward);
		}
	}

	public void SetInfo(ItemAddData _iad)
	{
		SetInfo (_iad.type, _iad.id, _iad.volume);
	}

	public void SetInfo(int _mstType, int _mstId, int _volume = 0)
	{
		mstType = _mstType;
		mstId = _mstId;

		// Starts collapsed on every call, so a previous wide item does not leave the right panel
		// showing.
		rect.sizeDelta = new Vector2 (minX, rect.sizeDelta.y);
		leftItem.SetInfo (_mstType, _mstId, _volume);
		if (CityDataManager.Language == Language.English) {
			leftVolume.text = "Possession:";
		} else {
			leftVolume.text = "所持数:";
		}
		TblItemDto tid = null;
		switch (_mstType) {
			//アイテム
		case (int)ItemType.Item:
			MstItemDto mid;
			MstUnitDto mud;
			MstUnitBaseDto mubd;
			MstAbilityDto mad;
			MstArmsDto mad2;
			searchItemObject.SetActive (true);
			// Ids 1, 2 and 252 read a balance straight from the user record; any other id reads
			// the owned item row and shows 0 when there is none.
			switch (_mstId) {

			//コイン
			case 1: {
					leftVolume.text += CityDataManager.User.coin;
					break;
				}
			//フード
			case 2: {
					leftVolume.text += CityDataManager.User.food;
					break;
				}
			//ジェム
			case 252: {
					leftVolume.text += CityDataManager.User.jewel;
					break;
				}
			//それ以外
			default: {
					//所持数表示
					tid = CityDataManager.LoadTblItemFromMstTypeAndMstId ((int)ItemType.Item, _mstId);
					if (tid != null) {
						leftVolume.text += tid.volumeCurrent;
					} else {
						leftVolume.text += "0";
					}
					break;
				}
			}

			// The owned row tid is passed to the description lookup; for ids 1, 2 and 252 tid
			// stays null.
			mid = CityDataManager.LoadMstItemFromId (_mstId);

			//左側の要素
			leftName.text = mid.name;
			leftDes.text = CityDataManager.GetMstItemDescription(mid, tid);

			//右側の要素
			if (mid.int1 == 0 || mid.int1 == (int)ItemType.Item) {
				//リリースかニャンカなのでOpenしない
				isOpenRight = false;
			} else {
				// As the cases below read them, int1 holds the target type, int2 its id and int3
				// the fixed count of pieces.
				isOpenRight = true;
				if (CityDataManager.Language == Language.English) {
					rightVolume.text = "Required number of pieces:";
				} else {
					rightVolume.text = "かけら必要数:";
				}
				// The right icon always shows a count of one of the target.
				rightItem.SetInfo (mid.int1, mid.int2, 1);
				TblUnitDto tud;
				switch (mid.int1) {
				//ユニット
				case (int)ItemType.Unit:
					mud = CityDataManager.LoadMstUnitFromId (mid.int2);
					mubd = CityDataManager.LoadMstUnitBaseFromId (mud.unitBaseId);
					rightName.text = mubd.name;
					rightDes.text = mubd.description;
					tud = CityDataManager.LoadTblUnitFromUnitId(mid.int2);
					// Without an owned copy of the unit, the fixed int3 count is shown. With one,
					// the count comes from the unit's rarity entry in Define.UNIT_RARITY, and a
					// rarity past the table's end shows "--" instead of indexing out of range.
					if(tud == null)
					{
						rightVolume.text += mid.int3;
					}
					else
					{
                        if (Define.UNIT_RARITY.Length <= tud.rarity)
                        {
                            rightVolume.text += "--";
                        }
                        else {
                            rightVolume.text += Define.UNIT_RARITY[tud.rarity].getNeed();
                        }
					}
					break;
				//アビリティ
				case (int)ItemType.Ability:
					mad = CityDataManager.LoadMstAbilityFromId (mid.int2);
					rightName.text = mad.name;
					rightDes.text = mad.description.Replace("\\n", "\n");
					rightVolume.text += mid.int3;
					break;
				//武器
				case (int)ItemType.Weapon:
					mad2 = CityDataManager.LoadMstArmsFromId (mid.int2);
					rightName.text = mad2.name;
					rightDes.text = mad2.description.Replace("\\n", "\n");
					rightVolume.text += mid.int3;
					break;
				}
			}
			break;

		//ユニット
		case (int)ItemType.Unit:
			searchItemObject.SetActive (false);
			//Open時に開かないようにする
			isOpenRight = false;

			mud = CityDataManager.LoadMstUnitFromId(_mstId);
			mubd = CityDataManager.LoadMstUnitBaseFromId(mud.unitBaseId);
			leftName.text = mubd.name;
			leftDes.text = mubd.description;
			// Units have no owned count here, so the "Possession:" prefix set above is cleared.
			leftVolume.text = string.Empty;
			break;
		case (int)ItemType.Ability:
			searchItemObject.SetActive (false);
			//Open時に開かないようにする
			isOpenRight = false;

			tid = CityDataManager.LoadTblItemFromMstTypeAndMstId ((int)ItemType.Ability, _mstId);
			mad = CityDataManager.LoadMstAbilityFromId(_mstId);
			leftName.text = mad.name;
			leftDes.text = mad.description;
			if (tid != null) {
				leftVolume.text += tid.volumeCurrent;
			} else {
				leftVolume.text += "0";
			}
			break;
		case (int)ItemType.Weapon:
			searchItemObject.SetActive (false);
			//Open時に開かないようにする
			isOpenRight = false;

			tid = CityDataManager.LoadTblItemFromMstTypeAndMstId ((int)ItemType.Weapon, _mstId);
			mad2 = CityDataManager.LoadMstArmsFromId(_mstId);
			leftName.text = mad2.name;
			leftDes.text = mad2.description;
			if (tid != null) {
				leftVolume.text += tid.volumeCurrent;
			} else {
				leftVolume.text += "0";
			}
			break;
		}

		// Master descriptions store line breaks as a literal backslash followed by n; this turns
		// them into real newlines, including the unit target description that the switch copies
		// unconverted. The right text keeps whatever an earlier call left when no right panel is
		// used.
		leftDes.text = leftDes.text.Replace ("\\n", "\n");
		rightDes.text = rightDes.text.Replace ("\\n", "\n");

		Open ();
	}

	public void SetInfoEnemy(int _unitId)
	{
		// Enemies always open collapsed with no count shown, and their description skips the
		// newline conversion that SetInfo applies.
		rect.sizeDelta = new Vector2 (minX, rect.sizeDelta.y);
		leftItem.SetInfoEnemy (_unitId);
		leftVolume.text = string.Empty;

		//Open時に開かないようにする
		isOpenRight = false;

		MstEnemyDto med = CityDataManager.LoadMstEnemyFromId (_unitId);
		MstUnitBaseDto mubd = CityDataManager.LoadMstUnitBaseFromId(med.unitBaseId);
		leftName.text = mubd.name;
		leftDes.text = mubd.description;

		Open ();
	}

	public void SearchItemDialogOpen()
	{
		// Uses the type and id saved by the last SetInfo; a missing dialog reference or a non-item
		// type makes the click do nothing.
		if (searchItemDialog && mstType == (int)ItemType.Item) {
			searchItemDialog.ItemSearch (CityDataManager.LoadMstItemFromId (mstId));
			searchItemDialog.Open ();
		}
	}

	/// <summary>
	/// Reports the open flag kept by the DialogScale base.
	/// </summary>
	public bool IsOpend()
	{
		return isOpen;
	}

	#endregion
}
