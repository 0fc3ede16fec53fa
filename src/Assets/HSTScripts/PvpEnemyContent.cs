/*
 * Numbers opponent decks and passes the non-null ones to ContentBase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PvpEnemyContent : ContentBase<PvpDeckDto> {
	
	public override bool Active { 
		get {
			return base.Active; 
		} 
		set {
			base.Active = value;
		}
	}

	public override void Set(List<PvpDeckDto> data, Action<INodeData> onClick = null)
	{
		List<PvpDeckDto> pvpDeckDtoList = new List<PvpDeckDto>();
		for (int i = 0, len = data.Count; i < len; i++) {
			PvpDeckDto pvpDeckDto = data[i];
			if (pvpDeckDto == null) continue;

			// Numbering follows the input index, so a skipped null leaves a gap: a, null, c become
			// 1 and 3. data must be non-null.
			pvpDeckDto.enemyNo = (i + 1);
			pvpDeckDtoList.Add(pvpDeckDto);
		}

		base.Set(pvpDeckDtoList, onClick);
	}
}
