using System;
using System.Collections.Generic;

[Serializable]
public class MstSkillEffect : CommonJoExtentions
{
    public List<MstSkillEffectDto> list;
}
