/*
 * Shows one monster's details in a dialog, and only after that monster's asset bundle has
 * downloaded. A unit id is resolved through the master unit to its unit base, and both entry
 * points end by starting the bundle load. The load callbacks drive the progress canvas. On
 * completion with no failures, SetResult shows the model, fills in the name, description, element
 * icon and rarity, and opens the dialog. Spawned monster objects are kept in monsterList and
 * reused, so opening the dialog for another monster hides the earlier ones by scaling them to zero
 * instead of destroying them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR;

public class AddMonsterDialog : DialogScale, JALNEDOR.IAssetBundleManagerEvent
{
    [SerializeField]
    GameObject monsterContent = null;
    [SerializeField]
    Text monsterName = null;
    [SerializeField]
    Text monsterDes = null;
    [SerializeField]
    Image monsterElement = null;
    [SerializeField]
    RectTransform rarity = null;

    private List<GameObject> monsterList = new List<GameObject>();
    MstUnitBaseDto mubd = null;
    float monsterScl { get { return 0.65f; } }
    float starHeight { get { return 150; } }

    AssetBundleManager assetBundleManager;
    AssetBundleLoadParameter ablp;

    /// <summary>
    /// If either master lookup returns null, the method returns and nothing is loaded or shown.
    /// </summary>
    public void SetInfo(int _unitId)
    {
        MstUnitDto mu = CityDataManager.LoadMstUnitFromId (_unitId);
        if (mu == null) {
            return;
        }
        mubd = CityDataManager.LoadMstUnitBaseFromId (mu.unitBaseId);
        if (mubd == null) {
            return;
        }
        SetInfo (mubd);
    }

    public void SetInfo (MstUnitBaseDto _mubd)
    {
        mubd = _mubd;
        if (mubd == null)
        {
            return;
        }
        AssetLoadCanvas.Create();
        // The bundle name is "monster" followed by the unit base id, so id 12 loads "monster12".
        ablp = new AssetBundleLoadParameter(Define.AssetBundleMainUrl + "monster" + mubd.id.ToString(), 1);
        assetBundleManager = new AssetBundleManager(this, ablp);
        assetBundleManager.Start();
    }

    /// <summary>
    /// Only the matching monster stays visible: the object named "Monster" plus the id is scaled to
    /// monsterScl, and every other object is scaled to zero. If no object matches, the prefab is
    /// loaded from Resources, instantiated under monsterContent, named and cached. If that prefab
    /// is missing, no model shows, but the texts are still filled in.
    /// </summary>
    void SetResult()
    {
        bool b = false;
        for (int i = 0, imax = monsterList.Count; i < imax; i++)
        {
            if (monsterList[i].name == "Monster" + mubd.id.ToString())
            {
                monsterList[i].transform.SetLocalScale(monsterScl);
                b = true;
            }
            else
            {
                monsterList[i].transform.SetLocalScale(0);
            }
        }
        if (!b)
        {
            GameObject monsterObj = Resources.Load<GameObject>("Prefabs/Monster/Monster" + mubd.id.ToString());
            if (monsterObj != null)
            {
                monsterObj = Instantiate(monsterObj);
                monsterObj.name = "Monster" + mubd.id.ToString();
                monsterObj.transform.SetParent(monsterContent.transform, false);
                monsterObj.transform.SetLocalPosition(Vector3.zero);
                monsterObj.transform.SetLocalScale(monsterScl);
                monsterObj.SetActive(true);
                monsterList.Add(monsterObj);
            }
        }

        monsterName.text = mubd.name;
        if (CityDataManager.Language == Language.English)
        {
            monsterDes.fontSize = 10;
        }
        else
        {
            monsterDes.fontSize = 17;
        }
        monsterDes.text = mubd.description;

		monsterElement.sprite = Resources.Load<Sprite> ("AssetBundle/Common/Image/Icon/ElementIcon/element_" + mubd.element.ToString ());

        // Stars are shown by stretching the rarity rect's height: rare 3 gives 3 × 150 = 450.
        rarity.sizeDelta = new Vector2(rarity.sizeDelta.x, starHeight * mubd.rare);
        Open();
    }


    #region AssetBundleManagerEvent メンバ
    public void OnLoadProgress(int success, int failure, int current, int all, float progress, float time)
    {
        AssetLoadCanvas.SetProgress(progress);
    }

    public void OnLoadSuccess(JALNEDOR.AssetBundleLoader assetBundleLoader, int success, int failure, int current, int all, float progress, float time)
    {
        AssetLoadCanvas.SetProgress(progress);
    }

    public void OnLoadFailure(JALNEDOR.AssetBundleLoader assetBundleLoader, int success, int failure, int current, int all, float progress, float time)
    {

    }

    public void OnComplete(List<AssetBundleLoader> assetBundleLoaderList, int success, int failure, int current, int all, float progress, float time)
    {
        // If any bundle failed, the retry action rebuilds the manager with the same parameters and
        // recreates the canvas. The dialog stays closed until a later load completes without
        // failures.
        if (failure > 0)
        {
            AssetLoadCanvas.Failure();
            AssetLoadCanvas.SetRetryAction(() =>
            {
                assetBundleManager = new AssetBundleManager(this, ablp);
                assetBundleManager.Start();
                AssetLoadCanvas.Create();
            });
            Debug.Log("ｱ゛ｱ゛ｱ゛ｱ゛ｱ゛ｱ゛ｱ゛ｧｧｧｧｼｯﾊﾟｲｼﾀｧｧｧｧｱｱｱｱｱｱ");
        }
        else
        {
            Debug.Log("モンスター読み込んだよー");
            AssetLoadCanvas.Destroy();
            SetResult();
        }
    }

    public void OnLoadAsset(AssetLoader assetLoader)
    {
    }
    #endregion
}
