using System;
using System.Collections.Generic;

[Serializable]
public class TblUserDto
{
    public int coin;

    public int food;

    public int jewel;

    public int level;

    public int exp;

    public int life;

    public int iconNum;

    public int tutorialProgress;

    public int achieveFlag;

    public int orderFlag;

    public int achieveDialogFlag;

    public int survivalCoin;

    public int pvpCoin;

    public int shardCoin;

    public int pvpLife;

    public int pvpLifeBuyCount;

    public int horLife;

    public int horLifeBuyCount;

    public int lifeBuyCount;

    public string name;

    public string publicId;

    public string language;

    public DateTime gachaDatetime;

    public DateTime lifeUpdateDatetime;

    public DateTime lifeBuyDatetime;

    public DateTime unitstressUpdateDatetime;

    public DateTime pvpDatetime;

    public DateTime pvpLifeBuyDatetime;

    public DateTime horLifeBuyDatetime;

    public DateTime horUpdateDatetime;

    public DateTime survivalContinueDatetime;

    public List<MstMainDto> mstMainDtoList;

    public bool status;

    public bool eof;

    public string errorId;

    public string errorText;

    public DateTime serverDatetime;
}
