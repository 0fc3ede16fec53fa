/*
 * Serializable list of ability master rows.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MstAbility : CommonJoExtentions
{
    public List<MstAbilityDto> list;
}
