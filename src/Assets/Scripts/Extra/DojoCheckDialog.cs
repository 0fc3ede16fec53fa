/*
 * Shows either a confirmation panel for equipping or removing an ability, or a warning panel in
 * its place, inside a scaling dialog. SetCheck fills in the icon, text, scaled time and coin cost,
 * then opens the dialog. SetWarning picks one of three messages and opens it. OnClick forwards the
 * confirmation to the unit detail dialog's StartDojo once per SetCheck.
 */
using UnityEngine;
using UnityEngine.UI;

public class DojoCheckDialog : DialogScale {

	[SerializeField]
	private UnitDetailDialog udd;
	[SerializeField]
	private GameObject check;
	[SerializeField]
	private GameObject warning;

	[SerializeField]
	private Image abilityIcon;
	[SerializeField]
	private Text needCoin;
	[SerializeField]
	private Text needTime;
	[SerializeField]
	private Text checkText;
	[SerializeField]
	private Text warningText;

	private bool isClick = false;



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
	}

	public void SetCheck(TblUnitDto _tud, TblItemDto _ability, MstBuildingMenuDto _menu, bool _isSet)
	{
		warning.SetActive(false);
		check.SetActive(true);

		double time = _menu.time;
		// One rate from ability 23 scales both the time and the coin cost, and each result is
		// truncated to an integer.
		double rate = GetAbilityTimeDownRate(_tud, 23);
		time *= rate;
		int sec = (int) time;

		if(_isSet)
		{
			if(CityDataManager.Language == Language.English)
			{
				checkText.text = "Want to eqquip an ability？";
			}
			else
			{
				checkText.text = "アビリティを装備しますか？";
			}
		}
		else
		{
			if(CityDataManager.Language == Language.English)
			{
				checkText.text = "Want to remove an ability？";
			}
			else
			{
				checkText.text = "アビリティをはずしますか？";
			}

			// Removal halves only the time, not the cost; for example, 3600 at rate 0.8 gives 2880
			// s, halved to 1440 s.
			sec /= 2;
		}

		// For type 2, the icon number comes from the item master's int2; otherwise it comes from
		// the ability master id.
		if(_ability.mstType == 2)
		{
			MstItemDto item = CityDataManager.LoadMstItemFromId(_ability.mstId);
			abilityIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/AbilityIcon/ability_" + item.int2);
		}
		else
		{
			MstAbilityDto ability = CityDataManager.LoadMstAbilityFromId(_ability.mstId);
			abilityIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/AbilityIcon/ability_" + ability.id);
		}

		int day = sec / 24 / 60 / 60;
		int hour = sec % (24 * 60 * 60) / 60 / 60;
		int min = sec % (60 * 60) / 60;
		int s = sec % 60;

		// Only the two largest units are shown, so 1440 s reads "24m 0s" and 90000 s reads "1d
		// 1h".
		if (day > 0)
		{
			needTime.text = day.ToString () + "d " + hour.ToString () + "h";
		}
		else if (hour > 0)
		{
			needTime.text = hour.ToString () + "h " + min.ToString () + "m";
		}
		else if (min > 0)
		{
			needTime.text = min.ToString () + "m " + s.ToString () + "s";
		}
		else
		{
			needTime.text = s.ToString () + "s";
		}

		needCoin.text = ((int) (_menu.price * rate)).ToString();

		isClick = false;

		this.Open();
	}

	private double GetAbilityTimeDownRate(TblUnitDto _tud, int mstAbilityId)
	{
		MstAbilityDto mad = CityDataManager.LoadMstAbilityFromId(mstAbilityId);

		// Each held copy lowers the rate by value percent; two copies of value 10 give 1 -
		// 2*10*0.01 = 0.8.
		return 1.0 - (double) CityDataManager.GetHaveAbilityCount(new TblUnitDto[]{_tud}, mad.id) * mad.value * 0.01;
	}

	public void SetWarning(int _idx)
	{
		warning.SetActive(true);
		check.SetActive(false);

		// Any index other than 1 to 3 leaves the previous warning text in place.
		switch(_idx)
		{
		case 1: //アカデミーがない
			if(CityDataManager.Language == Language.English)
			{
				warningText.text = "There is no\nacademy available";
			}
			else
			{
				warningText.text = "利用できるアカデミーが\nありません";
			}
			break;

		case 2:
			if(CityDataManager.Language == Language.English)
			{
				warningText.text = "Stress of monster\nhas accumulated";
			}
			else
			{
				warningText.text = "モンスターの疲労が\n溜まっています";
			}
			break;

		case 3: 
			if(CityDataManager.Language == Language.English)
			{
				warningText.text = "Monster is in\nworking";
			}
			else
			{
				warningText.text = "このモンスターは\n作業中です";
			}
			break;
		}

		this.Open();
	}

	public void OnClick()
	{
		// The flag, cleared by each SetCheck, lets only the first click per opened confirmation
		// start the dojo.
		if (isClick)
		{
			return;
		}
		isClick = true;

		udd.StartDojo();
	}
}
