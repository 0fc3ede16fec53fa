/*
 * Builds the pre-battle screen for a survival stage and shows the opponent's name, icon, level,
 * units and total power. On play, it starts the quest on the server, downloads the needed asset
 * bundles and loads the Survival scene. Opponent data is kept in static fields, so it outlives one
 * dialog instance and is fetched again only when it is missing or belongs to another stage.
 * Download progress and results come back through the IAssetBundleManagerEvent callbacks.
 * OnComplete either offers a retry or changes the scene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using JALNEDOR;
using System;

public class SurvivalReadyDialog : DialogScale, IAssetBundleManagerEvent {

	[SerializeField]
	private Text stageName;
	[SerializeField]
	private Text vsName;
	[SerializeField]
	private Text vsLevel;
	[SerializeField]
	private Text vsPower;
	[SerializeField]
	private Image vsIcon;
	public static int vsUserIconNum = 23;
	public static string vsUserName;
	/// <summary>
	/// The first entry's stageNo tells which stage the cached data belongs to.
	/// </summary>
	public static List<TblSurvivalDto> tsdList;
	[SerializeField]
	private CityMonsterIcon[] cmis;
	[SerializeField]
	private DeckDialog dd;
	[SerializeField]
	private ItemDetailDialog idd;
	private int stageNo;
	private MstQuestDto mqd;
		
	public override void Initialize ()
	{
		base.Initialize ();
		for (int i = 0, max = cmis.Length; i < max; i++) {
			cmis [i].SetClickAction (ClickMonster);
		}
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();
	}

	public override void CreatePrefab ()
	{
		base.CreatePrefab();
	}

	protected override void Reset ()
	{
		base.Reset ();
		cmis = GetComponentsInChildren<CityMonsterIcon> (true);
	}

    public void SetInfo(int _stageNo) {
        stageNo = _stageNo;
		stageName.text = "Stage " + _stageNo;
		// Cached data is reused only if the name is set, the list is non-empty and its first entry
		// matches the stage. Otherwise CreateTblSurvival is requested and the screen is built in
		// the success callback. On failure the call only logs, and the dialog does not open.
		if (string.IsNullOrEmpty (vsUserName) || tsdList == null || tsdList.Count <= 0 || tsdList [0].stageNo != _stageNo) {
			Service.Execute<ReultCreateTblSurvival> (ServiceAuthor.Cytevel, Cytevel.CreateTblSurvival, new int?[]{ _stageNo }, null, null, true, r => {
				vsUserName = r.vsUserName;
				vsUserIconNum = r.vsUserIcon;
				tsdList = r.list;
				SetInfo ();
			}, () => {
				Debug.Log ("Failure");
			});
        } else {
			SetInfo ();
		}
	}

	private void SetInfo ()
	{
		dd.DeletePlayAction ();
		dd.SetPlayAction (ClickDeckDialogPlay);
		vsName.text = vsUserName;

		// monster_23 is loaded only when the sprite is still null. If the unit or its base is not
		// found, a sprite set earlier stays.
		if (vsIcon) {
			var unit = CityDataManager.LoadMstUnitFromId (vsUserIconNum);
			if (unit != null) {
				var unitBase = CityDataManager.LoadMstUnitBaseFromId (unit.unitBaseId);
				if (unitBase != null) {
					vsIcon.sprite = Resources.Load<Sprite> ("AssetBundle/Common/Image/Icon/MonsterIcon/monster_" + unitBase.id, string.Empty);
				}
			}
			if (vsIcon.sprite == null) {
				vsIcon.sprite = Resources.Load<Sprite> ("AssetBundle/Common/Image/Icon/MonsterIcon/monster_23", string.Empty);
			}
		}
		vsLevel.text = "Lv." + tsdList [0].vsUserLevel;
		var power = 0;
		// The icon at each index shows the unit at the same index. Units at 0 HP or below get a
		// cover, but their power still counts. Example: powers 120, 80 and a defeated 50 show
		// "Total Power : 250".
		for (int i = 0, max = tsdList.Count; i < max; i++) {
			cmis [i].SetInfo (tsdList [i]);
			cmis [i].SetActive (true);
			cmis [i].SetCover (tsdList [i].currentHp <= 0);
			power += CityDataManager.GetMonsterPower (tsdList [i]);
		}
		vsPower.text = "Total Power : " + power;
		for (int i = tsdList.Count, max = cmis.Length; i < max; i++) {
			cmis [i].SetActive (false);
		}
		// ClickDeckDialogPlay reads mqd, so play depends on this lookup having run.
		mqd = CityDataManager.LoadMstQuestFromAreaIdAndNoAndDifficult (23, stageNo, 3);
		Open ();
	}

	private void ClickMonster (CityMonsterIcon _cmi)
	{
		idd.SetInfoEnemy (_cmi.unitId);
	}

	public void ClickFormationButton ()
	{
		dd.SetInfoSurvival (Define.SURVIVAL_DECK);
	}

	private void ClickDeckDialogPlay()
	{
        // The quest returned by the server is stored in SurvivalManager.questDto before loading
        // starts.
        Service.Execute<MstQuestDto>(ServiceAuthor.Belravel, Belravel.QuestStart, new int?[]{ mqd.id, -1 }, null, null, true, r =>
        {
            SurvivalManager.questDto = r;
			var list = tsdList;
            List<int> uiIdList = new List<int>();

            // モンスターの姿画像
            for (int i=0, max=list.Count; i<max; ++i) {
				var unit = CityDataManager.LoadMstUnitFromId (list [i].unitId);
				if (unit == null) continue;
				var mstUnitBase = CityDataManager.LoadMstUnitBaseFromId (unit.unitBaseId);
				if (mstUnitBase == null) continue;
				if (uiIdList.IndexOf (mstUnitBase.id) < 0) {
					uiIdList.Add (mstUnitBase.id);
				}
            }

            // There is one monster bundle per base id, followed by quest and skilleffect. Example:
            // two bases give length 4, with quest at index 2. If no base id is found, nothing
            // loads and the scene is not changed.
            if (uiIdList.Count > 0) {
                AssetBundleLoadParameter[] tmpAblp = new AssetBundleLoadParameter[uiIdList.Count + 2];
                for (int i=0, max=uiIdList.Count; i<max; ++i) {
                    tmpAblp[i] = new AssetBundleLoadParameter(Define.AssetBundleMainUrl + "monster" + uiIdList[i], 1, new string[]{});
                }
                tmpAblp[uiIdList.Count] = new AssetBundleLoadParameter(Define.AssetBundleMainUrl + "quest", 1, new string[]{});
                tmpAblp[uiIdList.Count + 1] = new AssetBundleLoadParameter(Define.AssetBundleMainUrl + "skilleffect", 2, new string[]{});
                // Kept so that a retry can rebuild the manager with the same list.
                ablp = tmpAblp;
                Debug.Log("モンスター" + tmpAblp.Length + "体とクエストの画像読み込むよー");
                AssetLoadCanvas.Create();
                assetBundleManager = new AssetBundleManager(this, ablp);
                assetBundleManager.Start(false);
            }
        }, () => {
            Debug.Log("Failure");
        });
	}

	private AssetBundleManager assetBundleManager;
	private AssetBundleLoadParameter[] ablp;

	public void OnLoadProgress (int success, int failure, int current, int all, float progress, float time)
	{
		AssetLoadCanvas.SetProgress(progress);
	}

	public void OnLoadSuccess (AssetBundleLoader assetBundleLoader, int success, int failure, int current, int all, float progress, float time)
	{
		AssetLoadCanvas.SetProgress(progress);
	}

	public void OnLoadFailure (AssetBundleLoader assetBundleLoader, int success, int failure, int current, int all, float progress, float time)
	{
	}
	
	public void OnComplete (System.Collections.Generic.List<AssetBundleLoader> assetBundleLoaderList, int success, int failure, int current, int all, float progress, float time)
	{
		// If any bundle fails, the failure state and a retry are shown. The retry creates a new
		// canvas and a new manager over ablp, and the scene is not loaded.
		if (failure > 0) {
			AssetLoadCanvas.Failure();
			AssetLoadCanvas.SetRetryAction(delegate() {
				Debug.Log("モンスター" + ablp.Length + "体とクエストの画像読み込むよー");
				AssetLoadCanvas.Create();
				assetBundleManager = new AssetBundleManager(this, ablp);
				assetBundleManager.Start(false);
			});
			Debug.Log("ｱ゛ｱ゛ｱ゛ｱ゛ｱ゛ｱ゛ｱ゛ｧｧｧｧｼｯﾊﾟｲｼﾀｧｧｧｧｱｱｱｱｱｱ");
			return ;
		}

        // Reached only when every bundle has loaded.
        AssetLoadCanvas.Destroy();
        LoadingServiceCanvas.Create();
		MainManager.LoadScene (null, Scene.Survival);
    }
	
	public void OnLoadAsset (AssetLoader assetLoader)
	{
	}
}
