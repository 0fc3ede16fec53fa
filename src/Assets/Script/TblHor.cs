using System;
using System.Collections.Generic;

/// <summary>
/// Serializable wrapper holding the TblHorDto entries as one list.
/// </summary>
[Serializable]
public class TblHor : CommonJoExtentions
{
	public List<TblHorDto> list;
}
