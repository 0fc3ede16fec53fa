using System;
using System.Collections.Generic;

/// <summary>
/// Serializable wrapper holding the history entries as one list.
/// </summary>
[Serializable]
public class HorHistoryJo : CommonJoExtentions
{
	public List<HorHistoryDto> list;
}
