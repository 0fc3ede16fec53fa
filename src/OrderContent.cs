/*
 * List view of orders that strips null entries before handing the data to ContentBase. The Active
 * override only forwards to the base.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OrderContent : ContentBase<OrderDto>
{
  public override bool Active
  {
    get
    {
      return base.Active;
    }

    set
    {
      base.Active = value;
    }
  }



  public override void Set(List<OrderDto> data, Action<INodeData> onClick = null)
  {
    List<OrderDto> orderDtoList = new List<OrderDto>();

    // A null list is passed on as an empty list rather than null.
    if(data != null)
    {
      for(int i = 0, iMax = data.Count; i < iMax; i++)
      {
        OrderDto e = data[i];
        if(e == null)continue;
        orderDtoList.Add(e);
      }
    }

    base.Set(orderDtoList, onClick);
  }
}
