using System;

[Serializable]
public class MstUnitBaseDto : CommonJoExtentions
{
    public int id;

    public string name;

    public string description;

    public int rare;

    public int attackType;

    public int range;

    public int element;

    public int skillId;

    public int classPatternId;

    public int scriptId;
}
