/*
 * Shows a PvP result dialog with both sides' level and name and, for each unit, an icon, a damage
 * number and a meter scaled against a shared maximum damage. Open stores maxDamage before filling
 * both unit lists, because SetUnitArray reads it for the meter fill. Each unit arrives as a string
 * of '_'-separated fields. HstPvpNode.ConvertAndSetInfo applies those fields to the icon, and
 * GetStatus parses one field by its UnitParam index.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using uTools;
using System.Linq;

public class PvpStatusDialog : DialogScale
{
	[System.Serializable]
	public class UnitStatus
	{
		// すべて
		public GameObject activeObject;								
		// 設定必須
		public CityMonsterIcon cityMonsterIcon;
		public Text damage;
		public Image meter;
	}

	[SerializeField] private Text _playerLevelText;
	[SerializeField] private Text _enemyLevelText;
	[SerializeField] private List<UnitStatus> _playerUnitList = new List<UnitStatus>();
	[SerializeField] private List<UnitStatus> _enemyUnitList = new List<UnitStatus>();
	private int _maxDamage;

	public override void Initialize ()
	{
		base.Initialize ();
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();
	}

	public override void CreatePrefab ()
	{
		base.CreatePrefab ();
	}

	protected override void Reset ()
	{
		base.Reset ();
	}

	public void Open(string[] playerUnitArray, string[] enemyUnityArray, string enemyName, int enemyLevel, int maxDamage)
	{
		if (CityDataManager.User != null &&
		    _playerLevelText != null)
		{
			_playerLevelText.text = "Lv." + CityDataManager.User.level + " " + CityDataManager.User.name;
		}

		if (_enemyLevelText != null)
		{
			_enemyLevelText.text = "Lv." + enemyLevel + " "+enemyName;
		}

		_maxDamage = maxDamage;

		SetUnitArray(_playerUnitList, playerUnitArray);
		SetUnitArray(_enemyUnitList, enemyUnityArray);

		Open();
	}

	private void SetUnitArray(List<UnitStatus> unitStatusList, string[] unitArray)
	{
		// A null or empty array leaves the slots as they were, without hiding them.
		if (unitArray == null || unitArray.Length <= 0)
		{
			// 引数エラー
			return;
		}

		if (unitStatusList != null)
		{
			// Every slot is hidden first, so slots beyond the given units stay hidden.
			for (int i = 0, max = unitStatusList.Count; i < max; i++)
			{
				if (unitStatusList[i] == null) continue;
				if (unitStatusList[i].activeObject != null)
				{
					unitStatusList[i].activeObject.SetActive(false);
				}
			}

			for (int i = 0, max = unitArray.Length; i < max; i++)
			{
				// A null entry leaves its slot hidden, and units beyond the slot count are
				// dropped.
				if (unitArray[i] == null || unitStatusList.Count <= i)
				{
					continue;
				}

				// Active
				if (unitStatusList[i].activeObject != null)
				{
					unitStatusList[i].activeObject.SetActive(true);
				}

				// Separat
				string[] statusArray = unitArray[i].Split('_');

				// mainInfo
				HstPvpNode.ConvertAndSetInfo(statusArray, unitStatusList[i].cityMonsterIcon);

				// damege
				int damageNum = GetStatus(statusArray, HstPvpNode.UnitParam.Damage);
				if (unitStatusList[i].damage != null)
				{
					unitStatusList[i].damage.text = damageNum.ToString();
				}

				// meter
				if (unitStatusList[i].meter != null && 0 <= damageNum)
				{
					if (0 < _maxDamage)
					{
						unitStatusList[i].meter.fillAmount = (float)damageNum / _maxDamage;
					}
					else
					{
						unitStatusList[i].meter.fillAmount = 0;
					}
				}
			}
		}
	}


	/// <summary>
	/// Gets the status.
	/// </summary>
	/// <returns>The status.</returns>
	/// <param name="statusArray">Status array.</param>
	/// <param name="unitParam">Type.</param>
	private int GetStatus(string[] statusArray, HstPvpNode.UnitParam unitParam)
	{
		// The enum value is used as the field index; an out-of-range index or an unparsable field
		// yields -1.
		int unitParamNum = (int)unitParam;

		int result = -1;

		if (statusArray == null || statusArray.Length <= unitParamNum || unitParamNum < 0)
		{
			return result;
		}

		if (int.TryParse(statusArray[unitParamNum], out result))
		{
			return result;
		}

		// TryParse sets result to 0 on failure, so -1 is returned explicitly.
		return -1;

	}
}
