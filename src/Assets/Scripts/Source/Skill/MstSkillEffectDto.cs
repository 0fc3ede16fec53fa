using System;

[Serializable]
public class MstSkillEffectDto : CommonJoExtentions
{
    public int id;

    public string name;
}
