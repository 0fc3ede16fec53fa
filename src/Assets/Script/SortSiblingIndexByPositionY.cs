using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 登録したオブジェクトを、奥 (ワールド座標の y が大きい) から手前の順に描くよう兄弟の並びを入れ替える
/// </summary>
public class SortSiblingIndexByPositionY : MonoBehaviour
{
    public List<RectTransform> sortTrasforms = new List<RectTransform>();
    public int topSiblingIndex;

    public void Sort()
    {
        List<RectTransform> list = new List<RectTransform>();
        for (int i = 0, max = sortTrasforms.Count; i < max; i++)
        {
            if (sortTrasforms[i] != null)
                list.Add(sortTrasforms[i]);
        }
        list.Sort((a, b) => b.position.y.CompareTo(a.position.y));

        for (int i = 0, max = list.Count; i < max; i++)
            list[i].SetSiblingIndex(topSiblingIndex + i);
    }
}
