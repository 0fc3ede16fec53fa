/*
 * Shows the PvP match result. SetInfo reports the result and each side's damage through
 * PvpDialog.RegisterHstPvp. The server reply fills in rank, points, updated units and items, and
 * reward icons, then the dialog opens. Once the opening finishes, a coroutine reveals the win,
 * monster, item and point sections in turn. Then the buttons appear and a rank-up dialog may be
 * shown. ClickStage returns to the city scene, and OpenPvpStatusWindow shows a damage comparison
 * of both decks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using uTools;

public class PvpResultDialog : DialogScale
{
    #region SerializeField filed
    [SerializeField]
    private GameObject win;
    [SerializeField]
    private GameObject monster;
    [SerializeField]
    private GameObject point;
    [SerializeField]
    private GameObject buttons;
    [SerializeField]
    private Image _winOrLoseSprite;
    [SerializeField]
    private Image _rankSprite;

    [SerializeField]
    private Text _clearNameText;

    [SerializeField]
    private CityMonsterIcon[] _resultDeckIcons = null;

    [SerializeField]
    private Text _clearPointText; // pvpPoint変動
    [SerializeField]
    private Text _clearPointRestText; // 次ランクまでぉ残りいくつ
    [SerializeField]
    private Text _clearPointNumText; // 加算pvpPoint

    [SerializeField]
    private PvpRankUpDialog pvpRankUpDialog;
    [SerializeField]
    private ItemDetailDialog _idd;
    [SerializeField]
    private GameObject _itemPrefab;
    [SerializeField]
    private GameObject _itemContent;
    [SerializeField]
    protected AssetBundleAudioController _assetBundleAudioControllerItem;
    #endregion

    #region private field
    /// <summary>
    /// Rank from the last server reply; RankUp compares it with PvpDialog.PlayerRank.
    /// </summary>
    private int _newRank;
    private bool winFlag;
    /// <summary>
    /// Reset by SetInfo and set by ClickStage, so the scene load starts only once per result.
    /// </summary>
    private bool isLoad = false;
    /// <summary>
    /// Reward icon tweens are added in ResultPvpClear and played in order by UpdateItem.
    /// </summary>
    private List<uTweenScale> _itemIconList = new List<uTweenScale>();

    #endregion

    #region SerializeField field
    [SerializeField]
    private PvpStatusDialog _pvpStatusDialog = null;
    #endregion //SerializeField field

    public override void Initialize()
    {
        base.Initialize();
    }

    /// <summary>
    /// The sections are hidden each time the dialog is enabled, so UpdateResult can reveal them one
    /// after another.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        if (win != null)
        {
            win.SetActive(false);
        }
        if (monster != null)
        {
            monster.SetActive(false);
        }
        if (point != null)
        {
            point.SetActive(false);
        }
        if (buttons != null)
        {
            buttons.SetActive(false);
        }
    }

    public override void CreatePrefab()
    {
        base.CreatePrefab();
    }

    public void SetInfo(bool win, MonsterBase[] _player, MonsterBase[] _enemy)
    {
        isLoad = false;
        this.winFlag = win;
        // Time scale is reset to normal speed here, so the result timings are not affected by
        // battle speed.
        Time.timeScale = 1;

        var _playerDamage = new List<int>();
        var _enemyDamage = new List<int>();

        var monsters = new TblUnitDto[_player.Length];

        // Damage is collected from at most the first four monsters on each side, in array order.
        for (int i = 0; i < 4; i++)
        {
            if (_player.Length > i)
            {
                _playerDamage.Add(_player[i].DamageAggregate);
                monsters[i] = _player[i].tblUnit;
            }
        }
        for (int i = 0; i < 4; i++)
        {
            if (_enemy.Length > i)
            {
                _enemyDamage.Add(_enemy[i].DamageAggregate);
            }
        }

        // The server result is 1 for a win and 0 for a loss. ResultPvpClear runs when the reply
        // arrives.
        PvpDialog.RegisterHstPvp(!this.winFlag ? 0 : 1, _playerDamage, _enemyDamage, ResultPvpClear);
    }

    /// <summary>
    /// When jo is null, none of the reply fields are filled in, but the deck icons and the win/lose
    /// image are still set and the dialog still opens.
    /// </summary>
    private void ResultPvpClear(PvpResultJo jo)
    {
        if (jo != null)
        {
            _newRank = jo.rank;
            if (_rankSprite != null)
            {
                _rankSprite.sprite = Define.GetRankSprite(_newRank);
            }
            if (CityDataManager.User != null && _clearNameText != null)
            {
                _clearNameText.text = "Lv." + CityDataManager.User.level + "  " + CityDataManager.User.name;
            }
            if (_clearPointText != null)
            {
                _clearPointText.text = jo.pointBefore + "pt → " + jo.pointAfter + "pt";
            }
            if (_clearPointRestText != null)
            {
                // The remaining-points text is shown only when the rank is greater than 1.
                _clearPointRestText.gameObject.SetActive(jo.rank > 1);
                if (CityDataManager.Language == Language.English)
                {
                    _clearPointRestText.text = jo.pointRest + "pt to next rank";
                }
                else
                {
                    _clearPointRestText.text = "次のランクまで あと " + jo.pointRest + "pt";
                }
            }
            if (_clearPointNumText != null)
            {
                // The point change is after minus before. For example, 100 → 115 shows "x15", and
                // a drop shows a negative number.
                _clearPointNumText.text = "x" + (jo.pointAfter - jo.pointBefore);
            }
            if (jo.tblUnitList != null && jo.tblUnitList.Count > 0)
            {
                for (int i = 0, iMax = jo.tblUnitList.Count; i < iMax; i++)
                {
                    CityDataManager.UpdateTblUnit(jo.tblUnitList[i]);
                }
            }
            if (jo.tblItemList != null && jo.tblItemList.Count > 0)
            {
                for (int i = 0, iMax = jo.tblItemList.Count; i < iMax; i++)
                {
                    CityDataManager.UpdateTblItem(jo.tblItemList);
                }
            }
            if (jo.itemAddList != null)
            {
                for (int i = 0, iMax = jo.itemAddList.Count; i < iMax; i++)
                {
                    if (jo.itemAddList[i] == null) { continue; }
                    var obj = Instantiate(_itemPrefab);
                    obj.SetActive(true);
                    obj.transform.SetParent(_itemContent.transform, false);
                    // Icons start at scale 0 and are scaled up later by their tween in UpdateItem.
                    obj.transform.SetLocalScale(0);
                    obj.GetComponent<ObtainItemIcon>().SetInfo(jo.itemAddList[i]);
                    obj.GetComponent<ObtainItemIcon>().SetClickAction((int _type, int _id, int _volume) => ClickItemIcon(_type, _id, _volume));
                    _itemIconList.Add(obj.GetComponent<uTweenScale>());
                }
            }
        }

        PvpDialog.SetDeckIcons(_resultDeckIcons, CityDataManager.LoadTblDeckFromDeckId(Define.PVP_DECK), null);

        if (_winOrLoseSprite != null)
        {
            _winOrLoseSprite.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/" + (!this.winFlag ? "lose" : "win"), string.Empty);
        }
        Open();
    }

    private void ClickItemIcon(int _type, int _id, int _volume)
    {
        if (_idd != null)
        {
            _idd.SetInfo(_type, _id, _volume);
        }
    }

    /// <summary>
    /// The reveal sequence starts only after the dialog's open animation has finished.
    /// </summary>
    protected override void OpenComplete()
    {
        base.OpenComplete();

        StartCoroutine(UpdateResult());
    }

    #region New MapUpdate method

    /// <summary>
    /// The sections appear in a fixed order with fixed pauses. With three reward items, the buttons
    /// appear after about 0.5 + 0.5 + 3 × 0.3 + 0.5 = 2.4 seconds.
    /// </summary>
    private IEnumerator UpdateResult()
    {
        if (win != null)
        {
            win.SetActive(true);
        }
        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(UpdateMonster());
        yield return StartCoroutine(UpdateItem());
        yield return StartCoroutine(UpdatePoint());
        if (buttons != null)
        {
            buttons.SetActive(true);
        }

        RankUp();
    }
    private IEnumerator UpdateMonster()
    {
        if (monster != null)
        {
            monster.SetActive(true);
        }
        yield return new WaitForSeconds(0.5f);
        yield break;
    }
    private IEnumerator UpdatePoint()
    {
        if (point != null)
        {
            point.SetActive(true);
        }
        yield return new WaitForSeconds(0.5f);
        yield break;
    }
    private IEnumerator UpdateItem()
    {
        for (int i = 0; i < _itemIconList.Count; i++)
        {
            _itemIconList[i].RePlay(PlayDirection.Forward);
            if (_assetBundleAudioControllerItem != null)
            {
                _assetBundleAudioControllerItem.Play();
            }
            yield return new WaitForSeconds(0.3f);
        }
        yield break;
    }

    #endregion

    /// <summary>
    /// Opens the rank-up dialog only when the new rank number is lower than the stored
    /// PvpDialog.PlayerRank.
    /// </summary>
    private void RankUp()
    {
        if (_newRank < PvpDialog.PlayerRank && pvpRankUpDialog != null)
        {
            pvpRankUpDialog.SetInfo(PvpDialog.PlayerRank, _newRank);
        }
    }

    public void ClickStage()
    {
        if (isLoad) return;
        isLoad = true;
        // The open target is set before the scene load, so the city opens its PvP view.
        CityDataManager.open = CityDataManager.Open.Pvp;
        MainManager.LoadScene(null, Scene.City);
    }

    public void OpenPvpStatusWindow()
    {
        if (_pvpStatusDialog != null)
        {
            // Both decks are comma-separated unit id strings. The larger of the two decks' top
            // damage is passed in, so both sides share one scale.
            string[] playerUnitIdArray = PvpDialog.PlayerDeck.Split(',');
            string[] enemyUnitIdArray = PvpDialog.EnemyDeck.Split(',');
            int playerDamage = HstPvpNode.GetMaxParam(HstPvpNode.UnitParam.Damage, playerUnitIdArray);
            int enemyDamage = HstPvpNode.GetMaxParam(HstPvpNode.UnitParam.Damage, enemyUnitIdArray);
            _pvpStatusDialog.Open(playerUnitIdArray, enemyUnitIdArray, PvpDialog.EnemyName, PvpDialog.EnemyLevel, playerDamage <= enemyDamage ? enemyDamage : playerDamage);
        }
    }

}
