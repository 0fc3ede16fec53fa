using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バトル後の味方ごとの与ダメージ一覧
/// </summary>
public class QuestStatusDialog : DialogScale
{
    [SerializeField]
    private GameObject monsterPrefab;
    [SerializeField]
    private GameObject monsterContent;

    private List<QuestStatusMonster> qsms = new List<QuestStatusMonster>();

    public void SetInfo(TblUnitDto[] _units, int[] _damage)
    {
        int maxDamage = 0;
        for (int i = 0, max = _damage.Length; i < max; i++)
        {
            maxDamage = Mathf.Max(maxDamage, _damage[i]);
        }

        for (int i = 0, max = _units.Length; i < max; i++)
        {
            if (qsms.Count <= i)
            {
                GameObject go = Instantiate(monsterPrefab);
                go.transform.SetParent(monsterContent.transform, false);
                qsms.Add(go.GetComponent<QuestStatusMonster>());
            }

            TblUnitDto tud = _units[i];
            MstUnitDto mud = CityDataManager.LoadMstUnitFromId(tud.unitId);
            int damage = i < _damage.Length ? _damage[i] : 0;
            string info = mud.unitBaseId + "_" + tud.level + "_" + tud.rarity + "_" + tud.lessonClass + "_" + damage;
            qsms[i].gameObject.SetActive(true);
            qsms[i].SetInfo(info, maxDamage);
        }
        for (int i = _units.Length, max = qsms.Count; i < max; i++)
        {
            qsms[i].gameObject.SetActive(false);
        }
    }
}
