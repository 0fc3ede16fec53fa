/*
 * Fills a reward row with the item icon found from the item id and the quantity shown as "x" plus
 * the volume.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class PresentNode : NodeBase
{
  private PresentData pd;

  /// <summary>
  /// 初期化
  /// </summary>
  /// <param name="data">Data.</param>
  /// <param name="click">Click.</param>
  public override void Set(INodeData data, Action<INodeData> onClick)
  {
    base.Set(data, onClick);

    // Assumes PresentData; another type leaves pd null.
    this.pd = data as PresentData;


    if(this._icon != null)
    {
      /***   リソース読み込み   ***/
      string path = Define.GetItemIcon(this.pd.id);
      this._icon.sprite = Resources.Load<Sprite>(path);
    }

    if(this._title != null)
    {
      this._title.text = "x" + pd.volume.ToString();
    }
  }
}
