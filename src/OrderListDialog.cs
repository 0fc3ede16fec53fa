/*
 * Lists order groups and keeps the full order list that the detail dialog and rows read from. Open
 * shows a warning below user level 5. Otherwise it loads orders from the server when none are
 * cached or when orderFlag is odd, and reuses the cached list when neither holds. SetContent
 * stores the full list and shows one row per group, with completed groups first. Its query methods
 * return results from the stored list and return null or false before anything is loaded.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class OrderListDialog : DialogScale
{
  [SerializeField]
  private OrderContent olc;
  private List<OrderDto> odList;
  [SerializeField]
  private OrderDisplayDialog odd;
  [SerializeField]
  private ObtainItemDialog oid;
  [SerializeField]
  private GameObject normal;
  [SerializeField]
  private GameObject warning;

  public override void Open()
  {
    normal.SetActive (CityDataManager.User.level >= 5);
    warning.SetActive (CityDataManager.User.level < 5);

    if (CityDataManager.User.level < 5) {
      base.Open ();
    } else if(odList == null || CityDataManager.User.orderFlag % 2 == 1)
    {
      Service.Execute<ResultLoadOrderDto>(
            ServiceAuthor.Cytevel
          , Cytevel.LoadOrderDto
          , null
          , null
          , null
          , true
          , (ResultLoadOrderDto r) =>
          {
            this.SetContent(r.list);
            base.Open();
            UINotice.SetNotice(UINoticeType.OrderOpen,false);
          }
          , () => {Debug.LogError("Error");});
    }
    else
    {
      this.SetContent(odList);
      base.Open();
      UINotice.SetNotice(UINoticeType.OrderOpen,false);
    }
  }

  public void SetContent(List<OrderDto> _od)
  {
    // Stored before the loop, so GetFinish below checks the new list.
    odList = _od;
    List<OrderDto> odTempList = new List<OrderDto>();
    for(int i = 0, iMax = _od.Count; i < iMax; i++)
    {
      bool bo = false;
      for(int j = 0, jMax = odTempList.Count; j < jMax; j++)
      {
        // Keeps only the first order of each groupId as that group's row.
        if(_od[i].groupId == odTempList[j].groupId)
        {
          bo = true;
          break;
        }
      }
      
      if(bo)continue;
      
      // Marks the row with get = 1 when all orders in its group are finished.
      _od[i].get = !this.GetFinish(_od[i].groupId) ? 0 : 1;
      odTempList.Add(_od[i]);
    }
    // Sorts descending by get so completed groups come first. List.Sort is unstable, so order
    // within equal values isn't kept.
    odTempList.Sort((OrderDto a ,OrderDto b) => {return b.get.CompareTo(a.get);});

    if(this.olc != null)
    {
      this.olc.Set(odTempList, ClickDesicionButton);
    }
  }

  private void ClickDesicionButton(INodeData _ind)
  {
    // The node's Type value is used as the group id.
    this.odd.SetInfo(_ind.Type);
  }

  /// <summary>
  /// Returns true when no order in the group has finish other than 1, which includes a group with
  /// no orders. Returns false before a list is loaded.
  /// </summary>
  public bool GetFinish(int _groupId)
  {
    if(odList == null)return false;

    for(int i = 0, iMax = odList.Count; i < iMax; i++)
    {
      if(odList[i].groupId == _groupId && odList[i].finish != 1)
      {
        return false;
      }
    }

    return true;
  }

  public List<OrderDto> LoadOrderDtoFromGroupId(int _groupId)
  {
    if(odList == null)return null;

    List<OrderDto> odTempList = new List<OrderDto>();
    for(int i = 0, iMax = odList.Count; i < iMax; i++)
    {
      if(odList[i].groupId == _groupId)
      {
        odTempList.Add(odList[i]);
      }
    }
    return odTempList;
  }

  public OrderDto LoadOrderDtoFromTblId(int _tblId)
  {
    if(odList == null)return null;

    for(int i = 0, iMax = odList.Count; i < iMax; i++)
    {
      if(odList[i].tblId == _tblId)
      {
        return odList[i];
      }
    }
    return null;
  }

  public void SetObtainItemDialog(List<ItemAddData> _iadList)
  {
    if(oid != null)
    {
      // Shows the granted items in the obtain dialog.
      oid.SetInfo(ObtainItemDialog.Types.None, _iadList.ToArray());
    }
  }
}

public class ResultLoadOrderDto : CommonJoExtentions
{
  public List<OrderDto> list;
}
