/*
 * Each time the object is enabled, it moves its transform within its parent's children as the
 * inspector setting says. Later siblings are drawn on top in Unity UI.
 */
using UnityEngine;

public class SiblingIndexManager : MonoBehaviour
{
  //--------------------------------
  //  定数/クラス変数/クラスメソッド
  //--------------------------------
  public enum SiblingIndex
  {
    First,
    Last,
    AddFront,
    AddBack
  }

  [SerializeField]
  private SiblingIndex _siblingIndex;

  private void OnEnable()
  {
    switch(this._siblingIndex)
    {
      // 最小の値に設定する
      case SiblingIndex.First:
      this.transform.SetAsFirstSibling();
      break;

      // 最大の値に設定する
      case SiblingIndex.Last:
      this.transform.SetAsLastSibling();
      break;

      // ひとつ前の位置に移動する
      case SiblingIndex.AddFront:
      // Moves one place later, for example from index 2 to 3.
      this.transform.SetSiblingIndex(this.transform.GetSiblingIndex() + 1);
      break;

      // ひとつあとの位置に移動する
      case SiblingIndex.AddBack:
      // Moves one place earlier, for example from index 2 to 1.
      this.transform.SetSiblingIndex(this.transform.GetSiblingIndex() - 1);
      break;
    }
  }
}
