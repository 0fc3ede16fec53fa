/*
 * Keeps only weekly reward rows and groups them by rank before handing the groups to ContentBase,
 * so each rank yields one node.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MstPvpContent : ContentBase<MstPvpDto> {

	public override bool Active { 
		get {
			return base.Active; 
		} 
		set {
			base.Active = value;
		}
	}

	public override void Set(List<MstPvpDto> data, Action<INodeData> onClick = null)
	{
		List<MstPvpDto> dataList = new List<MstPvpDto>();
		if (data != null) {
			for (int i = 0, len = data.Count; i < len; i++) {
				MstPvpDto mstPvpDto = data[i];
				if (mstPvpDto.dayOrWeek != PvpDialog.Weekly) continue;
				
				bool isFind = false;
				for (int j = 0, lenl = dataList.Count; j < lenl; j++) {
					if (dataList[j].rank == mstPvpDto.rank) {
						isFind = true;
						dataList[j].mstPvpDtoList.Add(mstPvpDto);
						break;
					}
				}

				// The first row of each rank becomes the group head, and its list is reset to hold
				// only itself so repeated Set calls do not pile up. Ranks 3, 3, 5 give two heads.
				if (mstPvpDto == null || isFind) continue;
				dataList.Add(mstPvpDto);
				int added = dataList.Count - 1;
				if (dataList[added].mstPvpDtoList == null) {
					dataList[added].mstPvpDtoList = new List<MstPvpDto>();
				} else {
					dataList[added].mstPvpDtoList.Clear();
				}
				dataList[added].mstPvpDtoList.Add(mstPvpDto);
			}
		}

		base.Set(dataList, onClick);
	}
}
