using System;

[Serializable]
public class TblUnitDto : CommonJoExtentions
{
    public int id;

    public int unitId;

    public int level;

    public int exp;

    public int rarity;

    public int lessonClass;

    public int skillLevel;

    public int buildingId;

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

    public double stress;

    public DateTime survivalDatetime;

    public int[] abilityId
    {
        get
        {
            return new int[] { abilityId1, abilityId2, abilityId3 };
        }
    }

    // 一覧の標準の並び（レベルの高い順、同じならIDの新しい順）
    public static int CompareList(TblUnitDto a, TblUnitDto b)
    {
        if (a.level > b.level)
        {
            return -1;
        }

        if (a.level < b.level)
        {
            return 1;
        }

        if (a.id > b.id)
        {
            return -1;
        }

        if (a.id < b.id)
        {
            return 1;
        }

        return 0;
    }
}
