/*
 * Serializable list of arms master rows.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MstArms : CommonJoExtentions
{
    public List<MstArmsDto> list;
}
