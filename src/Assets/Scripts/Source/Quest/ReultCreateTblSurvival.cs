using System;
using System.Collections.Generic;

[Serializable]
public class ReultCreateTblSurvival : CommonJoExtentions
{
    public string vsUserName;

    public int vsUserIcon;

    public List<TblSurvivalDto> list;
}
