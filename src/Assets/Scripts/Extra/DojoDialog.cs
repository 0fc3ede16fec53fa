/*
 * Shows the academy ability list, marks each ability locked or open, and starts the chosen ability
 * lesson on the server. SetInfo builds the icon set once through CreatePrefab, gives each icon its
 * lock text from CheckDojoError, and then opens the dialog. An icon click records the menu and
 * ability and passes them to the unit detail dialog. Execute then sends the selected building,
 * menu, ability and optional unit ids, and ResultStartBuildingMenu applies the returned building,
 * items and units before closing. The isConnecting flag blocks a second request while one is
 * pending.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DojoDialog : DialogPosition {

	[SerializeField]
	private UnitDetailDialog udd;
	[SerializeField]
	private ItemDetailDialog idd;
	[SerializeField]
	private GameObject content;
	[SerializeField]
	private GameObject iconPrefab;
	[SerializeField]
	private Image[] tabs;

	private BuildingBase selectBb;
	private MstBuildingMenuDto selectMenu;
	private TblItemDto selectAbility;
	private DojoIcon[] dis;
	private int[] unitId;

	private bool isConnecting = false;



	[SerializeField]
	private ShopDialog sd;
	[SerializeField]
	private BuildingUI bu;
	private List<BuildingBase> bb;
	private TblUnitDto tud;

	private Vector3 initializePosition = Vector3.zero;

	public override void Initialize()
	{
		base.Initialize();
	}

	/// <summary>
	/// When the inherited initialize flag is set, the content's local position is stored; otherwise
	/// that stored position is put back, so each reopen starts from the same scroll offset. Tab 0
	/// is then selected, which shows every icon.
	/// </summary>
	protected override void OnEnable()
	{
		if (initialize)
		{
			initializePosition = content.gameObject.transform.localPosition;
		}
		else
		{
			content.gameObject.transform.localPosition = initializePosition;
		}
		base.OnEnable();
		this.ClickTab(0);
	}

	public override void CreatePrefab()
	{
		base.CreatePrefab();

		// Icons are built only once. SetInfo indexes dis by the position of each ability master
		// row, so dis must stay as long as that list.
		if(dis != null)
		{
			return;
		}

		dis = new DojoIcon[CityDataManager.mstAbility.list.Count];

		for (int i = 0, cnt = dis.Length; i < cnt; i++)
		{
			GameObject obj = Instantiate(iconPrefab);
			DojoIcon temp = obj.GetComponent<DojoIcon>();
			temp.dd = this;
			obj.transform.SetParent(content.transform, false);
			dis[i] = temp;
		}
	}

	public void SetInfo(List<BuildingBase> _bb, TblUnitDto _tud)
	{
		if(dis == null)
		{
			this.CreatePrefab();
		}

		bb = _bb;
		tud = _tud;

		isConnecting = false;

		MstAbilityDto[] mad = CityDataManager.mstAbility.list.ToArray();
		// This sorts the caller's list in place, and bb refers to that same list.
		_bb.Sort(BuildingCreator.CompareBuilding);
		for (int i = 0, cnt = mad.Length; i < cnt; i++)
		{
			dis[i].SetInfo(mad[i]);
			MstBuildingMenuDto menu = CityDataManager.GetBuildingMenuFromAbilityDto(mad[i]);
			// An empty string means the ability is open; any other text is the lock reason shown
			// on the icon.
			dis[i].SetLock(this.CheckDojoError(menu, _bb, _tud, mad[i]));
		}

		this.Open();
	}

	/// <summary>
	/// The first building at or above the menu's required level decides the result, by comparing
	/// the class needed for the ability's slot count with the unit's lessonClass. For example, with
	/// unlockSlotCount 2 the second RELEASE_ABILITY_SLOT_LEVEL entry is checked. If no building is
	/// high enough, the message gives the required academy level.
	/// </summary>
	private string CheckDojoError(MstBuildingMenuDto _menu, List<BuildingBase> _bbs, TblUnitDto _tud, MstAbilityDto _mad)
	{
		for(int i = 0, cnt = _bbs.Count; i < cnt; i++)
		{
			if(_bbs[i].mst.level >= _menu.buildingLevel)
			{
				if(Define.RELEASE_ABILITY_SLOT_LEVEL[_mad.unlockSlotCount - 1] <= _tud.lessonClass)
				{
					return string.Empty;
				}
				else
				{
					if(CityDataManager.Language == Language.English)
					{
						return "Released in class" + Define.RELEASE_ABILITY_SLOT_LEVEL[_mad.unlockSlotCount - 1];
					}
					else
					{
						return "クラス" + Define.RELEASE_ABILITY_SLOT_LEVEL[_mad.unlockSlotCount - 1] + "\nで解放";
					}
				}
			}
		}

		if(CityDataManager.Language == Language.English)
		{
			return "Released  Academy Lv." + _menu.buildingLevel;
		}
		else
		{
			return "アカデミーLv." + _menu.buildingLevel + "\nで解放";
		}
	}

	public void ClickIcon(MstBuildingMenuDto _menu, TblItemDto _tid)
	{
		this.selectMenu = _menu;
		this.selectAbility = _tid;
		udd.SelectAbility (_menu, _tid);
	}

	/// <summary>
	/// Parameters go in the order building id, menu id, then any unit ids, then ability id. With
	/// two unit ids, para has 5 entries: [building, menu, u0, u1, ability].
	/// </summary>
	public void Execute(int[] _unitId = null)
	{
		if (this.isConnecting)
		{
			return;
		}
		this.isConnecting = true;

		int?[] para = null;
		unitId = _unitId;
		// The building is taken from BuildingUI at call time and kept so the result handler
		// updates that same building.
		selectBb = bu.selectBb;

		if(_unitId == null)
		{
			para = new int?[]{selectBb.Tbl.id, selectMenu.id, selectAbility.id};
		}
		else
		{
			para = new int?[3 + _unitId.Length];
			for(int i = 0, cnt = _unitId.Length; i < cnt; i++)
			{
				para[2 + i] = _unitId[i];
			}
			para[0] = selectBb.Tbl.id;
			para[1] = selectMenu.id;
			para[2 + _unitId.Length] = selectAbility.id;
		}

		Service.Execute<FinishBuildingMenuResult>(ServiceAuthor.Cytevel, Cytevel.StartBuildingMenu,
			para, null, null, ResultStartBuildingMenu, () => { Debug.Log("Failure"); });
	}

	/// <summary>
	/// This clears the request guard, replaces the building's table row, starts its action and
	/// creates monster prefabs from the unit ids sent, which may be null. It then replaces the item
	/// list and refreshes each returned unit.
	/// </summary>
	private void ResultStartBuildingMenu(FinishBuildingMenuResult _bbd)
	{
		this.isConnecting = false;
		selectBb.Tbl = _bbd.building;
		selectBb.StartAction(selectMenu);
		selectBb.CreateMonsterPrefab(unitId);

		CityDataManager.tblItem.SortList = _bbd.itemList;
		for(int i = 0, cnt = _bbd.unitList.Count; i < cnt; i++)
		{
			CityDataManager.UpdateTblUnit(_bbd.unitList[i]);
		}

		this.Close();
	}

	public void ClickTab(int _idx)
	{
		for (int i = 0, cnt = tabs.Length; i < cnt; i++)
		{
			tabs[i].sprite = (_idx == i) ? Resources.Load<Sprite>("AssetBundle/Common/Image/UI/bt_tab_3"):
				Resources.Load<Sprite>("AssetBundle/Common/Image/UI/bt_tab_3_2");
		}

		for (int i = 0, cnt = dis.Length; i < cnt; i++)
		{
			// Tab 0 shows every icon; any other index shows only icons whose category equals it.
			dis[i].gameObject.SetActive(_idx == 0 || dis[i].category == _idx);
		}
	}

	public void ClickIcon(int _abilityId)
	{
		idd.SetInfo(6, _abilityId);
	}

	public void OpenCoinShop()
	{
		// The close action refreshes the list with the stored buildings and unit and then removes
		// itself, so it runs only once per shop visit.
		sd.SetCloseAction(() =>
		                  {
			this.SetInfo(bb, tud);
			sd.RemoveCloseAction();
		});
		sd.Open(1);
	}
}
