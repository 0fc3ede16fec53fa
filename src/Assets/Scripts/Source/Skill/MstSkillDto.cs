using System;

[Serializable]
public class MstSkillDto : CommonJoExtentions
{
    public int id;

    public string name;

    public string description;

    public int attackType;

    public int skillType;

    public int rangeType;

    public int range;

    public int speed;

    public int sourceType;

    public int source;

    public string weight;

    public int value;

    public int valueAdd;

    public int time;

    public int effectId1;

    public int effectId2;

    public int effectId3;
}
