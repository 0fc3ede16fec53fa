using System;
using System.Collections.Generic;
using UnityEngine;

public class HstPvpContent : ContentBase<HstPvpDto> {

	public override void Set(List<HstPvpDto> data, Action<INodeData> onClick = null)
	{
		// 受け取ったリストは書き換えない
		List<HstPvpDto> hstPvpDtoList = new List<HstPvpDto>();
		if (data != null) {
			for (int i = 0, len = data.Count; i < len; i++) {
				if (data[i] == null) continue;

				hstPvpDtoList.Add(data[i]);
			}
		}

		base.Set(hstPvpDtoList, onClick);
	}
}
