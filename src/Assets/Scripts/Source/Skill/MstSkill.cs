using System;
using System.Collections.Generic;

[Serializable]
public class MstSkill : CommonJoExtentions
{
    public List<MstSkillDto> list;
}
