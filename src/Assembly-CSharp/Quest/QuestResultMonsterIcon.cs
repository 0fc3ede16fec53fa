using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// バトル結果のモンスターアイコン: 得た経験値と、経験値ゲージが伸びてレベルが上がる様子
/// </summary>
public class QuestResultMonsterIcon : CityMonsterIcon
{
    [SerializeField]
    private Text getExp;
    [SerializeField]
    private Image expGauge;
    [SerializeField]
    private GameObject levelUp;

    private int level;
    private int beforeExp;
    private int afterExp;

    private float playTime { get { return 0.8f; } }

    public void SetInfo(Action<CityMonsterIcon> _clickAction, int _unitId, int _level, int _lessonClass, int _rarity)
    {
        SetInfo(_unitId, _level, _lessonClass, _rarity);
        DeleteClickAction();
        if (_clickAction != null)
        {
            SetClickAction(_clickAction);
        }
        level = _level;
        levelUp.SetActive(false);
    }

    public void SetGetExp(int _exp)
    {
        getExp.text = "+" + _exp.ToString();
    }

    public void SetExpGauge(int _beforeExp, int _afterExp)
    {
        beforeExp = _beforeExp;
        afterExp = _afterExp;
        expGauge.fillAmount = GaugeRate(_beforeExp, level);
    }

    /// <summary>
    /// 経験値ゲージを伸ばす
    /// </summary>
    public void Play()
    {
        StartCoroutine(UpdateExp());
    }

    private IEnumerator UpdateExp()
    {
        float count = 0f;
        while (count < playTime)
        {
            count += Time.deltaTime;
            int exp = (int)Mathf.Lerp(beforeExp, afterExp, count / playTime);
            while (level < CityDataManager.mstUserDtoList.Count && exp >= CityDataManager.mstUserDtoList[level].expUnit)
            {
                level++;
                SetLevel(level);
                levelUp.SetActive(true);
            }
            expGauge.fillAmount = GaugeRate(exp, level);
            yield return null;
        }
    }

    /// <summary>
    /// レベル _level の中での経験値の割合 (レベル L は mstUserDtoList[L - 1].expUnit から)
    /// </summary>
    private static float GaugeRate(int _exp, int _level)
    {
        var mstUserDtoList = CityDataManager.mstUserDtoList;
        if (_level < 1 || _level >= mstUserDtoList.Count)
        {
            return 1f;
        }
        int from = mstUserDtoList[_level - 1].expUnit;
        int to = mstUserDtoList[_level].expUnit;
        return to > from ? Mathf.Clamp01((float)(_exp - from) / (to - from)) : 1f;
    }
}
