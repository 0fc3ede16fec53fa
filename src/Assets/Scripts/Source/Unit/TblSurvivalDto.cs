using System;

[Serializable]
public class TblSurvivalDto : CommonJoExtentions
{
    public int stageNo;

    public int vsUserLevel;

    public int unitId;

    public int level;

    public int rarity;

    public int lessonClass;

    public int skillLevel;

    public int armsId;

    public int currentHp;

    public int currentSkillGauge;

    public int abilityId1;

    public int abilityId2;

    public int abilityId3;

    public int str;

    public int inte;

    public int agi;

    public int hp;

    public int atk;

    public int matk;

    public int def;

    public int mdef;

    public int cri;

    public int spd;

    public int hit;

    public int avd;

    public int vit;

    public int span;

    public int range;

    public int breakthrough;

    public int backAttack;

    public int lifeRecovery;

    // マスタのアビリティID
    public int[] abilityId
    {
        get
        {
            return new int[] { abilityId1, abilityId2, abilityId3 };
        }
    }
}
