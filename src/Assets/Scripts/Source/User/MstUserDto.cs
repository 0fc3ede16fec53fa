using System;

[Serializable]
public class MstUserDto : CommonJoExtentions
{
    public int id;

    public int exp;

    public int expUnit;

    public int life;

    public int food;

    public int bed;

    public int dig;

    public int lesson;

    public int dojo;

    public int dungeon;

    public int blacksmith;

    public int wood;

    public int houseUnit;
}
