/*
 * Passes a history list to the base content's Set with null records removed; Active only forwards
 * to the base.
 */
using UnityEngine;
using System.Collections.Generic;
using JALNEDOR;
using System;

public class HstHorContent : ContentBase<HorHistoryDto> {
	public override bool Active {
		get {
			return base.Active;
		}
		set {
			base.Active = value;
		}
	}

    public override void Set(List<HorHistoryDto> data, Action<INodeData> onClick) {
        List<HorHistoryDto> temp = new List<HorHistoryDto>();

        // A null list still reaches the base as an empty list.
        if (data != null) {
            for (int i = 0, cnt = data.Count; i < cnt; i++) {
                HorHistoryDto horHistoryDto = data[i];

                if (horHistoryDto == null) {
                    continue;
                }

                temp.Add(horHistoryDto);
            }
        }
        base.Set(temp, onClick);
    }
}
