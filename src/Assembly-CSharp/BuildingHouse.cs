/*
 * Shows idle units wandering around a house as animated monsters. All instances share static lists
 * of spawned unit objects, their slot indexes and their PlayMonster parts, plus one static parent;
 * the first OnEnable of an instance resets them and fills them. AddUnit and RemoveUnit, called
 * from other buildings, add or remove monsters later. Two coroutines then run for as long as the
 * object is enabled: one switches each monster between idle, walk and win at random and moves
 * walkers, and one reorders the monsters' siblings by height every quarter second so lower
 * monsters draw over higher ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuildingHouse : BuildingBase
{
	/// <summary>
	/// Root objects of the spawned monsters, each holding one PlayMonster and one child monster
	/// model.
	/// </summary>
	private static List<GameObject> unitObjectList;

	private static List<PlayMonster> monsters;

	[SerializeField]
	private Transform playMonsterConstant;

	/// <summary>
	/// Slot indexes into unitPos taken by the spawned monsters; AddUnit sorts it to find the lowest
	/// free slot.
	/// </summary>
	private static List<int> posIdxList;

	/// <summary>
	/// Per instance, so each new house component resets the shared static lists on its first
	/// enable.
	/// </summary>
	private bool initialize;

	/// <summary>
	/// Parent of every spawned monster and smoke effect: playMonsterConstant if set, else this
	/// object.
	/// </summary>
	private static GameObject _gameObject;

	/// <summary>
	/// Upper bound on how many monsters OnEnable spawns, matching the nine slots in unitPos.
	/// </summary>
	private int unitNumMax
	{
		get
		{
			return 9;
		}
	}

	/// <summary>
	/// A new array is built on every read; index k is the local position of slot k.
	/// </summary>
	private static Vector2[] unitPos
	{
		get
		{
			return new Vector2[] { new Vector2(0f, -100f), new Vector2(-175f, 0f), new Vector2(175f, 0f), new Vector2(-175f, -200f), new Vector2(175f, -200f), new Vector2(-350f, -100f), new Vector2(350f, -100f), new Vector2(0f, 100f), new Vector2(0f, -300f) };
		}
	}

	public BuildingHouse()
	{
	}

	/// <summary>
	/// Spawns one monster per given unit id, up to the user level's houseUnit limit, in the lowest
	/// free slot with a smoke puff, then restacks all monsters by height.
	/// </summary>
	public static void AddUnit(params int[] _tblUnitId)
	{
		int unitNum = CityDataManager.mstUserDtoList[CityDataManager.User.level - 1].houseUnit;
		GameObject playMonsterPrefab = Resources.Load<GameObject>("Prefabs/Monster/PlayMonster");
		for (int i = 0; i < _tblUnitId.Length; i++)
		{
			// Stops at the limit, so ids after that point are ignored.
			if (BuildingHouse.unitObjectList.Count >= unitNum)
			{
				return;
			}
			TblUnitDto tblUnitDto = CityDataManager.LoadTblUnitFromId(_tblUnitId[i]);
			MstUnitDto mstUnitDto = CityDataManager.LoadMstUnitFromId(tblUnitDto.unitId);
			MstUnitBaseDto mstUnitBaseDto = CityDataManager.LoadMstUnitBaseFromId(mstUnitDto.unitBaseId);
			GameObject unitObject = UnityEngine.Object.Instantiate<GameObject>(playMonsterPrefab);
			PlayMonster playMonster = unitObject.GetComponent<PlayMonster>();
			// A unit without a PlayMonster part or without a monster prefab is skipped and added
			// to none of the lists.
			if (playMonster == null)
			{
				continue;
			}
			GameObject monsterObject = Resources.Load<GameObject>(string.Concat("Prefabs/Monster/Monster", mstUnitBaseDto.id.ToString()));
			if (monsterObject == null)
			{
				continue;
			}
			monsterObject = UnityEngine.Object.Instantiate<GameObject>(monsterObject);
			monsterObject.name = string.Concat("Monster", mstUnitBaseDto.id.ToString());
			monsterObject.transform.SetParent(unitObject.transform, false);
			unitObject.transform.SetParent(BuildingHouse._gameObject.transform, false);
			// Finds the first gap in the sorted slot list: [0,1,3] gives 2, while [0,1,2] has no
			// gap and gives 3.
			int posIdx = 0;
			BuildingHouse.posIdxList.Sort();
			int checkedCount = 0;
			int count = BuildingHouse.posIdxList.Count;
			while (checkedCount < count)
			{
				if (BuildingHouse.posIdxList[posIdx] != posIdx)
				{
					break;
				}
				posIdx++;
				checkedCount++;
			}
			monsterObject.transform.SetLocalPosition(Vector3.zero);
			BuildingHouse.posIdxList.Add(posIdx);
			monsterObject.transform.SetLocalScale(1.25f);
			monsterObject.SetActive(true);
			BuildingHouse.unitObjectList.Add(unitObject);
			playMonster.animation = monsterObject.GetComponent<MonsterAnimation>();
			GameObject smoke = Resources.Load<GameObject>("Prefabs/City/CityEffectSmoke");
			smoke = ObjectPool.instance.GetGameObject(smoke);
			smoke.transform.SetParent(BuildingHouse._gameObject.transform, false);
			unitObject.transform.SetLocalPosition(BuildingHouse.unitPos[posIdx]);
			smoke.transform.SetLocalPosition(BuildingHouse.unitPos[posIdx]);
			smoke.transform.SetLocalScale(1.25f);
			if (BuildingHouse.monsters == null)
			{
				BuildingHouse.monsters = new List<PlayMonster>();
			}
			BuildingHouse.monsters.Add(playMonster);
		}
		BuildingHouse.SortByPositionY();
	}

	/// <summary>
	/// Picks a random walk target: a point in a circle of radius 300 stretched 1.75 times in x, so
	/// x lies in [-525, 525] and y in [-300, 300].
	/// </summary>
	private Vector3 GetTargetPosi()
	{
		Vector3 size = UnityEngine.Random.insideUnitCircle * 300f;
		size = new Vector3(size.x * 1.75f, size.y, 0f);
		// A y above 230 is replaced by a random value in [-230, 230], e.g. 260 may become -115; a
		// y below zero is kept.
		if (size.y > 230f)
		{
			size = new Vector3(size.x, 230f * UnityEngine.Random.Range(-1f, 1f), 0f);
		}
		return size;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Unity stops coroutines when the object is disabled, so a re-enable only restarts both
		// loops and keeps the existing monsters.
		if (this.initialize)
		{
			base.StartCoroutine(this.PlayingMonster());
			base.StartCoroutine(this.SortByPosition());
			return;
		}
		BuildingHouse.unitObjectList = new List<GameObject>();
		BuildingHouse.posIdxList = new List<int>();
		if (BuildingHouse.monsters == null)
		{
			BuildingHouse.monsters = new List<PlayMonster>();
		}
		this.initialize = true;
		if (this.playMonsterConstant)
		{
			BuildingHouse._gameObject = this.playMonsterConstant.gameObject;
		}
		else
		{
			BuildingHouse._gameObject = base.gameObject;
		}
		// With no units at all, the lists are set up but no monsters are spawned and neither
		// coroutine is started.
		int unitCount = CityDataManager.userUnit.list.Count;
		if (unitCount <= 0)
		{
			return;
		}
		// Count to show is the level's houseUnit limit, capped by the units not working in a
		// building and then by unitNumMax, e.g. limit 6 with 10 units of which 7 work gives 3.
		int houseUnit = CityDataManager.mstUserDtoList[CityDataManager.User.level - 1].houseUnit;
		List<TblUnitDto> list = CityDataManager.userUnit.list;
		int workingCount = 0;
		int k = 0;
		int listCount = list.Count;
		while (k < listCount)
		{
			if (list[k].buildingId != 0)
			{
				workingCount++;
			}
			k++;
		}
		if (houseUnit > unitCount - workingCount)
		{
			houseUnit = unitCount - workingCount;
		}
		if (houseUnit > this.unitNumMax)
		{
			houseUnit = this.unitNumMax;
		}
		int[] unitIdxs = new int[houseUnit];
		int pickedCount = 0;
		// Draws random indexes until enough distinct idle units are found; the cap above ensures
		// that many exist, so the loop can finish.
		while (pickedCount < unitIdxs.Length)
		{
			unitIdxs[pickedCount] = UnityEngine.Random.Range(0, unitCount);
			if (CityDataManager.userUnit.list[unitIdxs[pickedCount]].buildingId != 0)
			{
				continue;
			}
			bool isNew = true;
			for (int i = 0; i < pickedCount; i++)
			{
				if (unitIdxs[pickedCount] == unitIdxs[i])
				{
					isNew = false;
					break;
				}
			}
			if (isNew)
			{
				pickedCount++;
			}
		}
		GameObject playMonsterPrefab = Resources.Load<GameObject>("Prefabs/Monster/PlayMonster");
		for (int j = 0; j < unitIdxs.Length; j++)
		{
			MstUnitDto mstUnitDto = CityDataManager.LoadMstUnitFromId(list[unitIdxs[j]].unitId);
			MstUnitBaseDto mstUnitBaseDto = CityDataManager.LoadMstUnitBaseFromId(mstUnitDto.unitBaseId);
			GameObject unitObject = UnityEngine.Object.Instantiate<GameObject>(playMonsterPrefab);
			PlayMonster playMonster = unitObject.GetComponent<PlayMonster>();
			if (playMonster == null)
			{
				continue;
			}
			GameObject monsterObject = Resources.Load<GameObject>(string.Concat("Prefabs/Monster/Monster", mstUnitBaseDto.id.ToString()));
			if (monsterObject == null)
			{
				continue;
			}
			monsterObject = UnityEngine.Object.Instantiate<GameObject>(monsterObject);
			monsterObject.name = string.Concat("Monster", mstUnitBaseDto.id.ToString());
			monsterObject.transform.SetParent(unitObject.transform, false);
			unitObject.transform.SetParent(BuildingHouse._gameObject.transform, false);
			// Slots are given in order of position in unitIdxs, so the first shown monster takes
			// slot 0.
			unitObject.transform.SetLocalPosition(BuildingHouse.unitPos[j]);
			monsterObject.transform.SetLocalPosition(Vector3.zero);
			monsterObject.transform.SetLocalScale(1.25f);
			monsterObject.SetActive(true);
			BuildingHouse.unitObjectList.Add(unitObject);
			BuildingHouse.posIdxList.Add(j);
			playMonster.animation = monsterObject.GetComponent<MonsterAnimation>();
			if (BuildingHouse.monsters == null)
			{
				BuildingHouse.monsters = new List<PlayMonster>();
			}
			BuildingHouse.monsters.Add(playMonster);
		}
		BuildingHouse.posIdxList.Sort();
		BuildingHouse.SortByPositionY();
		base.StartCoroutine(this.PlayingMonster());
		base.StartCoroutine(this.SortByPosition());
	}

	public override void SelectMenu()
	{
		base.SelectMenu();
	}

	public override void StartAction(MstBuildingMenuDto _bm)
	{
		base.StartAction(_bm);
	}

	public override void FinishAction()
	{
		base.FinishAction();
	}

	/// <summary>
	/// Runs every frame on unscaled time, so time scale does not affect it.
	/// </summary>
	private IEnumerator PlayingMonster()
	{
		while (true)
		{
			foreach (PlayMonster monster in BuildingHouse.monsters)
			{
				if (monster == null || monster.animation == null)
				{
					continue;
				}
				monster.stateTime += Time.unscaledDeltaTime;
				// When the current state's time runs out, the timer resets and a new state is
				// drawn from 0, 1 and 2, since the integer Random.Range excludes its upper bound.
				if (monster.stateTime >= monster.stateTimeMax[(int)monster.playMonsterState])
				{
					monster.stateTime = 0f;
					monster.playMonsterState = (PlayMonster.PlayMonsterState)UnityEngine.Random.Range(0, 3);
					if (monster.playMonsterState == PlayMonster.PlayMonsterState.idle)
					{
						monster.animation.Play("Idle");
					}
					else if (monster.playMonsterState == PlayMonster.PlayMonsterState.walk)
					{
						monster.animation.Play("Walk");
						monster.targetPosi = this.GetTargetPosi();
						float scaleX = Mathf.Abs(monster.transform.localScale.x);
						// Flips the model to face the target by signing its x scale.
						monster.transform.SetLocalScaleX(monster.transform.localPosition.x < monster.targetPosi.x ? scaleX : -scaleX);
						// Walk time is distance times 0.01, so a 300 unit walk lasts 3 seconds.
						monster.stateTimeMax[(int)monster.playMonsterState] = Vector3.Distance(monster.transform.localPosition, monster.targetPosi) * 0.01f;
						monster.backPosi = monster.transform.localPosition;
					}
					else if (monster.playMonsterState == PlayMonster.PlayMonsterState.win)
					{
						monster.animation.Play("Win");
					}
				}
				else if (monster.playMonsterState == PlayMonster.PlayMonsterState.walk)
				{
					// While walking, the monster moves linearly from the saved start to the target
					// over the walk time.
					monster.transform.localPosition = Vector3.Lerp(monster.backPosi, monster.targetPosi, monster.stateTime / monster.stateTimeMax[(int)monster.playMonsterState]);
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// For each unit id, removes the last spawned monster whose single child has that unit's model
	/// name, with a smoke puff where it stood.
	/// </summary>
	public static void RemoveUnit(params int[] _tblUnitId)
	{
		for (int i = 0; i < _tblUnitId.Length; i++)
		{
			int tblUnitId = _tblUnitId[i];
			TblUnitDto tblUnitDto = CityDataManager.LoadTblUnitFromId(tblUnitId);
			MstUnitDto mstUnitDto = CityDataManager.LoadMstUnitFromId(tblUnitDto.unitId);
			MstUnitBaseDto mstUnitBaseDto = CityDataManager.LoadMstUnitBaseFromId(mstUnitDto.unitBaseId);
			for (int j = BuildingHouse.unitObjectList.Count - 1; j >= 0; j--)
			{
				if (BuildingHouse.unitObjectList[j].transform.childCount == 1 && BuildingHouse.unitObjectList[j].transform.GetChild(0).name == string.Concat("Monster", mstUnitBaseDto.id.ToString()))
				{
					GameObject smoke = Resources.Load<GameObject>("Prefabs/City/CityEffectSmoke");
					smoke = ObjectPool.instance.GetGameObject(smoke);
					smoke.transform.SetParent(BuildingHouse._gameObject.transform, false);
					smoke.transform.SetLocalPosition(BuildingHouse.unitObjectList[j].transform.localPosition);
					smoke.transform.SetLocalScale(1.25f);
					UnityEngine.Object.DestroyObject(BuildingHouse.unitObjectList[j]);
					BuildingHouse.unitObjectList.RemoveAt(j);
					// Removes index j from the slot list and from monsters too, as well as from
					// the object list.
					BuildingHouse.posIdxList.RemoveAt(j);
					if (BuildingHouse.monsters != null)
					{
						BuildingHouse.monsters.RemoveAt(j);
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Restacks the monsters four times a second, since walking changes their heights.
	/// </summary>
	private IEnumerator SortByPosition()
	{
		while (true)
		{
			BuildingHouse.SortByPositionY();
			yield return new WaitForSeconds(0.25f);
		}
	}

	/// <summary>
	/// Orders the monsters' siblings by world y from top to bottom, giving them sibling indexes 0,
	/// 1, 2 and so on, so lower monsters are drawn later and appear in front.
	/// </summary>
	private static void SortByPositionY()
	{
		List<RectTransform> rectTransforms = new List<RectTransform>();
		for (int i = 0; i < BuildingHouse.unitObjectList.Count; i++)
		{
			rectTransforms.Add(BuildingHouse.unitObjectList[i].transform.GetComponent<RectTransform>());
		}
		rectTransforms.Sort((RectTransform a, RectTransform b) => {
			Vector3 position = a.position;
			// Negating the comparison sorts in descending y.
			return -position.y.CompareTo(b.position.y);
		});
		int siblingIdx = 0;
		foreach (RectTransform rectTransform in rectTransforms)
		{
			int siblingIndex = rectTransform.GetSiblingIndex();
			if (siblingIdx != siblingIndex)
			{
				rectTransform.SetSiblingIndex(siblingIdx);
			}
			siblingIdx++;
		}
	}
}
