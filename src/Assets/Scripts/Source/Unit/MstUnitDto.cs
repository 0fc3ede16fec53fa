using System;

[Serializable]
public class MstUnitDto : CommonJoExtentions
{
    public int id;

    public int unitBaseId;

    public int str;

    public int inte;

    public int agi;

    public int addStrLevel;

    public int addInteLevel;

    public int addAgiLevel;

    public int spd;

    public int hit;

    public int avd;

    public int vit;

    public int span;

    public int breakthrough;

    public int backAttack;

    public int lifeRecovery;
}
