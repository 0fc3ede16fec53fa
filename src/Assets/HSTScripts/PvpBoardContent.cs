/*
 * Groups leaderboard rows by rank in first-seen order before passing them to ContentBase, so each
 * rank becomes one node.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PvpBoardContent : ContentBase<PvpBoardDto> {

	public override bool Active { 
		get {
			return base.Active; 
		} 
		set {
			base.Active = value;
		}
	}

	public override void Set(List<PvpBoardDto> data, Action<INodeData> onClick = null)
	{
		List<PvpBoardDto> dataList = new List<PvpBoardDto>();
		if (data != null) {
			for (int i = 0, len = data.Count; i < len; i++) {
				PvpBoardDto pvpBoardDto = data[i];
				
				bool isFind = false;
				for (int j = 0, lenl = dataList.Count; j < lenl; j++) {
					if (dataList[j].rank == pvpBoardDto.rank) {
						isFind = true;
						dataList[j].pvpBoardDtoDtoList.Add(pvpBoardDto);
						break;
					}
				}

				// A new rank's row heads its group, and later rows of that rank are appended to
				// it. Its list is reset to contain only itself, which drops rows attached by an
				// earlier Set.
				if (pvpBoardDto == null || isFind) continue;
				dataList.Add(pvpBoardDto);
				int added = dataList.Count - 1;
				if (dataList[added].pvpBoardDtoDtoList == null) {
					dataList[added].pvpBoardDtoDtoList = new List<PvpBoardDto>();
				} else {
					dataList[added].pvpBoardDtoDtoList.Clear();
				}
				dataList[added].pvpBoardDtoDtoList.Add(pvpBoardDto);
			}
		}

		base.Set(dataList, onClick);
	}
}
