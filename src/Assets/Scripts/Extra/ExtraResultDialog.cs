/*
 * Shows the extra-stage result. SetInfo records each deck unit's level and exp from before the
 * battle and reports the outcome to the server. FinishService applies the returned quest, unit and
 * item data, then fills in and opens the dialog. Once the dialog is open, a chain of coroutines
 * reveals the unit icons, plays their exp gains, and counts up the points, bonuses and reward
 * amount before showing the buttons. ClickStage goes back to the city; ClickStatus opens the
 * per-unit status dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using JALNEDOR;

public class ExtraResultDialog : DialogScale
{
	/// <summary>
	/// Length, in seconds, of each number count-up.
	/// </summary>
	private float timer {
		get {
			return 0.5f;
		}
	}

	#region UI
	[SerializeField]
	private Text title;
	[SerializeField]
	private GameObject monsterPrefab;
	[SerializeField]
	private GameObject monsterContent;

	[SerializeField]
	private Text infoText;
	[SerializeField]
	private Text pointText;
	[SerializeField]
	private Text pointBonus;
	[SerializeField]
	private Text surviveBonus;
	[SerializeField]
	private Text getVolume;
	[SerializeField]
	private Image[] getItemIcons;

	[SerializeField]
	private QuestStatusDialog qsd;
	private TblDeckDto tdd;
	private int[] unitDamage;
	#endregion

	#region コンポーネント
	[SerializeField]
	private GameObject reward;
	[SerializeField]
	private GameObject buttons;
	#endregion

	#region 数値
	private int pointNum;
	private int pointBonusNum;
	private int surviveBonusNum;
	private int getVolumeNum;
	/// <summary>
	/// Elapsed time shared by the count-up coroutines; UpdateResult sets it to 0 before each one.
	/// </summary>
	private float count;
	#endregion

	#region 動作用
	private QuestResultMonsterIcon[] qrmis;
	private bool isLoad = false;

	/// <summary>
	/// Filled in deck order with empty slots skipped, so index n matches the n-th unit found again
	/// in FinishService.
	/// </summary>
	private List<int> beforeExpList = new List<int>();
	private List<int> beforeLevelList = new List<int>();

	#endregion


	#region 初期化
	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize ();
	}

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable ();
	}

	/// <summary>
	/// Creates the prefab.
	/// </summary>
	public override void CreatePrefab()
	{
		base.CreatePrefab ();
	}

	/// <summary>
	/// UI、データ初期化処理
	/// </summary>
	protected override void Reset()
	{
		base.Reset ();
	}

	/// <summary>
	/// Sets the info.
	/// </summary>
	/// <param name="_point">_point.</param>
	/// <param name="_surviveNum">_surviveNum.</param>
	/// <param name="_damage">_damage.</param>
	/// <param name="time">time.</param>
	public void SetInfo(int _point, int _surviveNum, int[] _damage, int time = -1)
	{
		isLoad = false;

		pointNum = _point;
		unitDamage = _damage;

		int power = 0;
		// Holds four deck slots. ids[i] uses the slot index, so an empty slot sends 0, while the
		// before-lists stay packed.
		int[] ids = new int[4];
		tdd = CityDataManager.LoadTblDeckFromDeckId (Define.QUEST_DECK);
		for (int i = 0, max = tdd.unitId.Length; i < max; i++) {
			TblUnitDto tud = CityDataManager.LoadTblUnitFromId (tdd.unitId [i]);
			if (tud != null) {
				ids [i] = tud.unitId;
				// The summed power of the deck is sent to the server together with the point and
				// survivor counts.
				power += CityDataManager.GetMonsterPowerFromUnitId (tud.unitId);

				beforeExpList.Add(tud.exp);
				beforeLevelList.Add(tud.level);
			}
		}

		//勝利処理呼び出し
		Service.Execute<ResultExtraEnd>
			(ServiceAuthor.Cytevel, Cytevel.ExtraEnd,
			new int?[] { _point, _surviveNum, power, time, ids [0], ids [1], ids [2], ids [3] },
			null, null, true,
			FinishService,
			() => {
				// On failure only an error is logged; FinishService does not run, so Open is never
				// reached.
				Debug.LogError ("エラー");
			}
		);
	}

	/// <summary>
	/// 通信完了時の処理
	/// </summary>
	/// <param name="_ree">Ree.</param>
	private void FinishService(ResultExtraEnd _ree)
	{
		// The server results are written locally first, so the units loaded below already show
		// their exp after the battle.
		CityDataManager.UpdateTblQuest (_ree.tblQuestDto);
		for (int i = 0, max = _ree.unitList.Count; i < max; i++) {
			CityDataManager.UpdateTblUnit (_ree.unitList [i]);
		}

		for (int i = 0, max = _ree.tblItemList.Count; i < max; i++) {
			CityDataManager.UpdateTblItem (_ree.tblItemList [i]);
		}

		MstQuestDto questDto = ExtraManager.questDto;
		// 21 and 22 are the Coin and Food area ids; each sets its own labels and reward icon.
		if(questDto.areaId == 21) {
			if(CityDataManager.Language == Language.English) {
				infoText.text = "Damage\nDamage bonus\nClass bonus";
			}
			else {
				infoText.text = "与ダメージ\nダメージボーナス\nクラスボーナス";
			}
			for(int i = 0, max = getItemIcons.Length; i < max; i ++) {
				getItemIcons[i].sprite = Resources.Load<Sprite> (
					"AssetBundle/Common/Image/UI/Common/coin");
			}
		}
		else if(questDto.areaId == 22) {
			if(CityDataManager.Language == Language.English) {
				infoText.text = "Score\nScore bonus\nClass bonus";
			}
			else {
				infoText.text = "撃破ポイント\n撃破ボーナス\nクラスボーナス";
			}
			for(int i = 0, max = getItemIcons.Length; i < max; i ++) {
				getItemIcons[i].sprite = Resources.Load<Sprite> (
					"AssetBundle/Common/Image/UI/Common/food");
			}
		}
		title.text = questDto.name;

		pointText.text = "0";
		pointBonus.text = "0";
		// Only the target numbers are stored here; the texts start at 0 and are counted up later.
		pointBonusNum = _ree.pointBonus;
		surviveBonus.text = "0";
		surviveBonusNum = _ree.surviveBonus;
		getVolume.text = "x0";
		getVolumeNum = _ree.getVolume;

		//変数選別
		qrmis = new QuestResultMonsterIcon[beforeLevelList.Count];

		//終了後リストを回す
		List<TblUnitDto> tudList = new List<TblUnitDto>();	
		for (int i = 0, max = tdd.unitId.Length; i < max; i++) {
			TblUnitDto tud = CityDataManager.LoadTblUnitFromId (tdd.unitId [i]);
			if (tud != null) {
				GameObject go = Instantiate (monsterPrefab);
				go.transform.SetParent (monsterContent.transform, false);
				int n = tudList.Count;
				// Takes the first QuestResultMonsterIcon in the prefab, searching inactive
				// children too.
				qrmis [n] = go.GetComponentsInChildren<QuestResultMonsterIcon> (true) [0];
				qrmis [n].SetActive (false);
				qrmis [n].SetInfo (null, tud.unitId, beforeLevelList [n], tud.lessonClass, tud.rarity);
				qrmis [n].SetGetExp (questDto.unitExp);
				// The gauge runs from the exp recorded before the battle to the exp just loaded.
				qrmis [n].SetExpGauge (beforeExpList [n], tud.exp);

				tudList.Add (tud);
			}
		}

		//クエストステータスにデータを渡す
		qsd.SetInfo (tudList.ToArray (), unitDamage);

		//ダイアログを開く
		Open();
	}


	protected override void OpenComplete ()
	{
		base.OpenComplete ();
		// The result animations start only once the dialog has finished opening.
		StartCoroutine (UpdateResult());
	}
	#endregion

	#region 表示アニメーション
	/// <summary>
	/// 開始直後動作
	/// </summary>
	/// <returns>The result.</returns>
	private IEnumerator UpdateResult()
	{
		//キャラの表示
		yield return StartCoroutine (UpdateUnit());
		//キャラの経験値が入る
		yield return StartCoroutine (UpdateUnitExp());

		//報酬表示
		reward.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		//ポイントアニメーション
		count = 0;
		yield return StartCoroutine(UpdatePoint());

		//スコアボーナスアニメーション
		count = 0;
		yield return StartCoroutine(UpdatePointBonus());
		//生存ボーナスアニメーション
		count = 0;
		yield return StartCoroutine(UpdateSurviveBonus());
		//取得数
		count = 0;
		yield return StartCoroutine(UpdateGetVolume());

		//ボタン表示
		buttons.SetActive(true);
	}

	/// <summary>
	/// モンスター表示
	/// </summary>
	/// <returns>The unit.</returns>
	IEnumerator UpdateUnit() {
		for (int i = 0; i < qrmis.Length; i++) {
			qrmis [i].SetActive (true);
			// Icons appear 0.3 seconds apart, so four units take 1.2 seconds.
			yield return new WaitForSeconds (0.3f);
		}
	}

	/// <summary>
	/// モンスター経験値表示
	/// </summary>
	/// <returns>The unit.</returns>
	IEnumerator UpdateUnitExp() {
		for (int i = 0; i < qrmis.Length; i++) {
			// All icons play their exp gain together, followed by a fixed one-second wait.
			qrmis [i].Play ();
		}
		yield return new WaitForSeconds (1.0f);
	}

	/// <summary>
	/// スコア表示
	/// </summary>
	/// <returns>The point.</returns>
	IEnumerator UpdatePoint()
	{
		while (count < timer) {
			count += Time.deltaTime;
			// Mathf.Lerp clamps t at 1. With pointNum 1000 and count 0.25, t is 0.5 and the
			// display shows 500. The line after the loop sets the exact final value.
			int num = (int)Mathf.Lerp(0, pointNum, count / timer);
			pointText.text = num.ToString();
			yield return null;
		}
		pointText.text = pointNum.ToString();
	}

	/// <summary>
	/// スコアボーナス表示
	/// </summary>
	/// <returns>The point bonus.</returns>
	IEnumerator UpdatePointBonus()
	{
		while (count < timer) {
			count += Time.deltaTime;
			int num = (int)Mathf.Lerp(0, pointBonusNum, count / timer);
			pointBonus.text = num.ToString();
			yield return null;
		}
		pointBonus.text = pointBonusNum.ToString();
	}

	/// <summary>
	/// 生存ボーナス表示
	/// </summary>
	/// <returns>The survive bonus.</returns>
	IEnumerator UpdateSurviveBonus()
	{
		while (count < timer) {
			count += Time.deltaTime;
			int num = (int)Mathf.Lerp(0, surviveBonusNum, count / timer);
			surviveBonus.text = num.ToString();
			yield return null;
		}
		surviveBonus.text = surviveBonusNum.ToString();
	}

	/// <summary>
	/// 報酬表示
	/// </summary>
	/// <returns>The get volume.</returns>
	IEnumerator UpdateGetVolume()
	{
		while (count < timer) {
			count += Time.deltaTime;
			int num = (int)Mathf.Lerp(0, getVolumeNum, count / timer);
			// Shown with an "x" prefix as a quantity.
			getVolume.text = "x" + num.ToString();
			yield return null;
		}
		getVolume.text = "x" + getVolumeNum.ToString();
	}
	#endregion

	/// <summary>
	/// ボタン動作
	/// </summary>
	public void ClickStage() {
		// Stops a second click from loading the scene again; SetInfo clears the flag.
		if (isLoad) {
			return;
		}
		isLoad = true;

		// Tells CityDataManager to open the extra stage view before the city scene loads.
		CityDataManager.open = CityDataManager.Open.ExtraStage;
		MainManager.LoadScene (null, Scene.City);
	}

	public void ClickStatus() {
		qsd.Open ();
	}
}
