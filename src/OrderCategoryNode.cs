/*
 * Fills an order row from an OrderDto. It sets the symbol icon, the description and the progress
 * count. It picks which widgets show by completion state (finish 1 shows the title, finish 0 shows
 * the count and get button). It also shows the diamond price to shortcut the rest of the order.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class OrderCategoryNode : NodeBase
{
  private OrderDto od;
  [SerializeField]
  private Text shortcutPrice;

  /// <summary>
  /// 初期化
  /// </summary>
  /// <param name="data">Data.</param>
  /// <param name="click">Click.</param>
  public override void Set(INodeData data, Action<INodeData> onClick)
  {
    base.Set(data, onClick);

    // Assumes the node data is an OrderDto. Any other type makes od null, and the field reads
    // below fail.
    this.od = data as OrderDto;


    if(this._icon != null)
    {
      /***   リソース読み込み   ***/
      string path = "AssetBundle/Common/Image/UI/Symbol/symbol_" + this.od.imageId.ToString();
      this._icon.sprite = Resources.Load<Sprite>(path);
    }

    if(this._title != null)
    {
      // The title is shown only for finished orders (finish == 1), and the count and get button
      // only for unfinished ones (finish == 0).
      this._title.gameObject.SetActive(this.od.finish == 1);
    }

    if(this._description != null)
    {
      this._description.text = this.od.description;
    }

    if(this._number != null)
    {
      this._number.text = this.od.count.ToString() + "/" + this.od.needCount.ToString();
      this._number.gameObject.SetActive(this.od.finish == 0);
    }

    if(this._getButton != null)
    {
      this._getButton.gameObject.SetActive(this.od.finish == 0);
    }

    if(this.shortcutPrice != null)
    {
      // Cost is the remaining count times the per-unit price. For example, needCount 10, count 7
      // and shortcutDiamond 5 gives 15 diamonds. It is shown in red when it exceeds the user's
      // jewels.
      int sbp = (this.od.needCount - this.od.count) * this.od.shortcutDiamond;
      string sbString = string.Empty;

      if(sbp > CityDataManager.User.jewel)
      {
        sbString = Define.TEXT_RED(sbp.ToString());
      }
      else
      {
        sbString = sbp.ToString();
      }

      this.shortcutPrice.text = sbString;


    }
  }
}
