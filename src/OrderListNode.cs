/*
 * Fills an order group row with the requesting unit's icon and a localized title. It shows a
 * notice when the list dialog reports every order in the group finished.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class OrderListNode : NodeBase
{
  [SerializeField]
  private OrderListDialog old;
  [SerializeField]
  private GameObject notice;

  private OrderDto od;

  /// <summary>
  /// 初期化
  /// </summary>
  /// <param name="data">Data.</param>
  /// <param name="click">Click.</param>
  public override void Set(INodeData data, Action<INodeData> onClick)
  {
    base.Set(data, onClick);

    /***   依頼者情報取得   ***/
    this.od = data as OrderDto;
    // Looks up the unit and then its base record; the base's id and name drive the icon and title.
    MstUnitDto mstUnit = CityDataManager.LoadMstUnitFromId(this.od.guestUnitId);
    MstUnitBaseDto mstUnitBase = CityDataManager.LoadMstUnitBaseFromId(mstUnit.unitBaseId);

    /***   各UI設定   ***/
    if(this._icon != null)
    {
      /***   リソース読み込み   ***/
      string path = "AssetBundle/Common/Image/Icon/MonsterIcon/monster_" + mstUnitBase.id.ToString();
      this._icon.sprite = Resources.Load<Sprite>(path);
    }

    if(this._title != null)
    {
      if (CityDataManager.Language == Language.English)
      {
        this._title.text = "Ask from\n" + mstUnitBase.name;
      }
      else
      {
        this._title.text = mstUnitBase.name + "\nからのお願い";
      }
    }

    if(this.notice != null)
    {
      // Lit when the group's reward can be claimed.
      this.notice.SetActive(this.old.GetFinish(this.od.groupId));
    }
  }
}
