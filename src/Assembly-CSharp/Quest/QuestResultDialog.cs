using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// クエストクリアの結果: クリアをサーバーに送り (Cytevel.QuestEnd)、
/// 星、ユーザー経験値、コイン、フルーツ、アイテム、モンスターの経験値を順に見せる
/// </summary>
public class QuestResultDialog : DialogScale
{
    [SerializeField]
    private Text title;
    [SerializeField]
    private GameObject[] stars;
    [SerializeField]
    private Text getUserExp;
    [SerializeField]
    private Text getCoin;
    [SerializeField]
    private Text getFood;

    [SerializeField]
    private GameObject monsterPrefab;
    [SerializeField]
    private GameObject monsterContent;
    [SerializeField]
    private GameObject iconPrefab;
    [SerializeField]
    private GameObject iconContent;
    [SerializeField]
    private GameObject buttons;

    [SerializeField]
    private QuestStatusDialog qsd;
    [SerializeField]
    private ItemDetailDialog idd;
    [SerializeField]
    private LevelUpDialog lud;

    [SerializeField]
    protected AssetBundleAudioController assetBundleAudioControllerClear;
    [SerializeField]
    protected AssetBundleAudioController assetBundleAudioControllerItem;

    private GameObject tutorialObject;
    private int starNum;
    private int[] unitDamage;
    private int oldLife;
    private int oldLevel;
    private bool isLoad;

    private List<TblUnitDto> beforeUnitList = new List<TblUnitDto>();
    private List<QuestResultMonsterIcon> qrmis = new List<QuestResultMonsterIcon>();
    private List<GameObject> itemIcons = new List<GameObject>();
    private int itemIconNum;

    /// <summary>
    /// チュートリアル中: 結果を見せ終わったら出す説明
    /// </summary>
    public void SetTutorialObject(GameObject _tutorialObject)
    {
        tutorialObject = _tutorialObject;
    }

    /// <summary>
    /// クリアを送る
    /// </summary>
    /// <param name="_stars">星の数 (3 - 倒れた味方の数)</param>
    /// <param name="_damage">味方ごとの与ダメージ</param>
    /// <param name="_timeLeft">残り時間 (秒)</param>
    public void SetFinish(int _stars, int[] _damage, int _timeLeft)
    {
        isLoad = false;
        starNum = Mathf.Clamp(_stars, 0, stars.Length);
        unitDamage = _damage;
        oldLife = CityDataManager.User.life;
        oldLevel = CityDataManager.User.level;

        int power = 0;
        int[] ids = new int[4];
        beforeUnitList.Clear();
        TblDeckDto tdd = CityDataManager.LoadTblDeckFromDeckId(Define.QUEST_DECK);
        for (int i = 0, max = tdd.unitId.Length; i < max; i++)
        {
            TblUnitDto tud = CityDataManager.LoadTblUnitFromId(tdd.unitId[i]);
            if (tud != null)
            {
                ids[i] = tud.unitId;
                power += CityDataManager.GetMonsterPowerFromUnitId(tud.unitId);
                beforeUnitList.Add(tud);
            }
        }

        Service.Execute<ResultQuestEnd>(ServiceAuthor.Cytevel, Cytevel.QuestEnd,
            new int?[] { QuestManager.questDto.id, starNum, _timeLeft, power, ids[0], ids[1], ids[2], ids[3] },
            null, null, true,
            FinishService,
            () =>
            {
                Debug.LogError("エラー");
            });
    }

    private void FinishService(ResultQuestEnd _rqe)
    {
        // 書き換わる前のレベルと経験値
        int[] beforeLevel = new int[beforeUnitList.Count];
        int[] beforeExp = new int[beforeUnitList.Count];
        for (int i = 0, max = beforeUnitList.Count; i < max; i++)
        {
            beforeLevel[i] = beforeUnitList[i].level;
            beforeExp[i] = beforeUnitList[i].exp;
        }

        if (_rqe.tblQuestDto != null)
        {
            CityDataManager.UpdateTblQuest(_rqe.tblQuestDto);
        }
        if (_rqe.unitList != null)
        {
            for (int i = 0, max = _rqe.unitList.Count; i < max; i++)
            {
                CityDataManager.UpdateTblUnit(_rqe.unitList[i]);
            }
        }
        if (_rqe.tblItemList != null)
        {
            for (int i = 0, max = _rqe.tblItemList.Count; i < max; i++)
            {
                CityDataManager.UpdateTblItem(_rqe.tblItemList[i]);
            }
        }

        MstQuestDto questDto = QuestManager.questDto;
        title.text = questDto.name;
        getUserExp.text = "+" + questDto.userExp.ToString();
        for (int i = 0, max = stars.Length; i < max; i++)
        {
            stars[i].SetActive(false);
        }
        buttons.SetActive(false);

        // 報酬 (コイン、フルーツ以外はアイコン)
        int coin = 0;
        int food = 0;
        itemIconNum = 0;
        if (_rqe.itemAddList != null)
        {
            for (int i = 0, max = _rqe.itemAddList.Count; i < max; i++)
            {
                ItemAddData iad = _rqe.itemAddList[i];
                if (iad.type == 2 && iad.id == 1)
                {
                    coin += iad.volume;
                }
                else if (iad.type == 2 && iad.id == 2)
                {
                    food += iad.volume;
                }
                else
                {
                    if (itemIcons.Count <= itemIconNum)
                    {
                        GameObject icon = Instantiate(iconPrefab);
                        icon.transform.SetParent(iconContent.transform, false);
                        icon.GetComponent<ObtainItemIcon>().SetClickAction(ClickItemIcon);
                        itemIcons.Add(icon);
                    }
                    itemIcons[itemIconNum].SetActive(false);
                    itemIcons[itemIconNum].GetComponent<ObtainItemIcon>().SetInfo(iad);
                    itemIconNum++;
                }
            }
        }
        for (int i = itemIconNum, max = itemIcons.Count; i < max; i++)
        {
            itemIcons[i].SetActive(false);
        }
        getCoin.text = "+" + coin.ToString();
        getFood.text = "+" + food.ToString();

        // モンスターの経験値
        List<TblUnitDto> tudList = new List<TblUnitDto>();
        for (int i = 0, max = beforeUnitList.Count; i < max; i++)
        {
            TblUnitDto tud = CityDataManager.LoadTblUnitFromId(beforeUnitList[i].id);
            if (qrmis.Count <= i)
            {
                GameObject go = Instantiate(monsterPrefab);
                go.transform.SetParent(monsterContent.transform, false);
                qrmis.Add(go.GetComponentsInChildren<QuestResultMonsterIcon>(true)[0]);
            }
            qrmis[i].SetActive(false);
            qrmis[i].SetInfo(null, tud.unitId, beforeLevel[i], tud.lessonClass, tud.rarity);
            qrmis[i].SetGetExp(questDto.unitExp);
            qrmis[i].SetExpGauge(beforeExp[i], tud.exp);
            tudList.Add(tud);
        }
        for (int i = beforeUnitList.Count, max = qrmis.Count; i < max; i++)
        {
            qrmis[i].SetActive(false);
        }

        qsd.SetInfo(tudList.ToArray(), unitDamage);

        Open();

        if (assetBundleAudioControllerClear)
        {
            assetBundleAudioControllerClear.Play();
        }
    }

    protected override void OpenComplete()
    {
        base.OpenComplete();
        StartCoroutine(UpdateResult());
    }

    private IEnumerator UpdateResult()
    {
        // モンスター
        for (int i = 0, max = beforeUnitList.Count; i < max; i++)
        {
            qrmis[i].SetActive(true);
            yield return new WaitForSeconds(0.3f);
        }
        for (int i = 0, max = beforeUnitList.Count; i < max; i++)
        {
            qrmis[i].Play();
        }
        yield return new WaitForSeconds(1.0f);

        // 星
        for (int i = 0; i < starNum; i++)
        {
            stars[i].SetActive(true);
            yield return new WaitForSeconds(0.3f);
        }

        // アイテム
        for (int i = 0; i < itemIconNum; i++)
        {
            itemIcons[i].SetActive(true);
            if (assetBundleAudioControllerItem)
            {
                assetBundleAudioControllerItem.Play();
            }
            yield return new WaitForSeconds(0.3f);
        }

        buttons.SetActive(true);

        if (oldLevel < CityDataManager.User.level)
        {
            lud.SetInfo(CityDataManager.User.level, oldLife);
        }
        if (tutorialObject != null)
        {
            tutorialObject.SetActive(true);
        }
    }

    private void ClickItemIcon(int _type, int _id, int _volume)
    {
        idd.SetInfo(_type, _id, _volume);
    }

    /// <summary>
    /// ステージ選択 (サバイバルはマップ) に戻る
    /// </summary>
    public void ClickStage()
    {
        if (isLoad)
        {
            return;
        }
        isLoad = true;

        CityDataManager.open = QuestManager.questDto.difficulty == 3 ? CityDataManager.Open.SurvivalStage : CityDataManager.Open.QuestHome;
        MainManager.LoadScene(null, Scene.City);
    }

    public void ClickStatus()
    {
        qsd.Open();
    }
}
