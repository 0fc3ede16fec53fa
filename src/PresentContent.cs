/*
 * List view of reward entries that drops null items before passing them to ContentBase.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PresentContent : ContentBase<PresentData>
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



  /// <summary>
  /// A null list becomes an empty list.
  /// </summary>
  public override void Set(List<PresentData> data, Action<INodeData> onClick = null)
  {
    List<PresentData> presentDtoList = new List<PresentData>();

    if(data != null)
    {
      for(int i = 0, iMax = data.Count; i < iMax; i++)
      {
        PresentData e = data[i];
        if(e == null)continue;
        presentDtoList.Add(e);
      }
    }

    base.Set(presentDtoList, onClick);
  }
}
