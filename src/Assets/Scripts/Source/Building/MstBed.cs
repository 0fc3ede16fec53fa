/*
 * Serializable list of bed master rows.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MstBed : CommonJoExtentions
{
    public List<MstBedDto> list;
}
