/*
 * Serializable opponent deck: four unit ids, power, level, name, rank and icon number, plus the
 * deck and unit records used for its icons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PvpDeckDto : INodeData {

	public int deckId;
	public int		unitId1;
	public int		unitId2;
	public int		unitId3;
	public int		unitId4;
	public int		totalPower;
	public int		level;
	public string	name;
	public int		rank;
	public int		iconNum;
	public TblDeckDto tblDeckDto;
	public List<TblUnitDto> tblUnitDtoList;
	/// <summary>
	/// PvpEnemyContent sets this to the 1-based input position.
	/// </summary>
	public int enemyNo;

    public int Type { get { return 0; } }
    public int GetId { get { return 0; } }
    public int GetVolume { get { return 0; } }
    public int GetStatus { get { return 0; } }
	
}
