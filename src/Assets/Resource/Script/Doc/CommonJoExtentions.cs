/*
 * Serializable CommonJo subtype that also carries a user record and a flag record.
 */
using System;
using UnityEngine;
using JALNEDOR;

[Serializable]
public class CommonJoExtentions : CommonJo {
	public TblUserDto tblUserDto;
	public MstFlagDto mstFlagDto;
}
