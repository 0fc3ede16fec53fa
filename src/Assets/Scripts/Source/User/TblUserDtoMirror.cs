using System;
using System.Collections.Generic;

[Serializable]
public class TblUserDtoMirror : CommonJoExtentions
{
    public string generateId;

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

    /// <summary>
    /// 同じ内容のTblUserDto
    /// </summary>
    public TblUserDto Origin
    {
        get
        {
            TblUserDto output = new TblUserDto();
            output.coin = coin;
            output.food = food;
            output.jewel = jewel;
            output.level = level;
            output.exp = exp;
            output.life = life;
            output.iconNum = iconNum;
            output.tutorialProgress = tutorialProgress;
            output.achieveFlag = achieveFlag;
            output.orderFlag = orderFlag;
            output.achieveDialogFlag = achieveDialogFlag;
            output.survivalCoin = survivalCoin;
            output.pvpCoin = pvpCoin;
            output.shardCoin = shardCoin;
            output.pvpLife = pvpLife;
            output.pvpLifeBuyCount = pvpLifeBuyCount;
            output.horLife = horLife;
            output.horLifeBuyCount = horLifeBuyCount;
            output.lifeBuyCount = lifeBuyCount;
            output.name = name;
            output.publicId = publicId;
            output.language = language;
            output.gachaDatetime = gachaDatetime;
            output.lifeUpdateDatetime = lifeUpdateDatetime;
            output.lifeBuyDatetime = lifeBuyDatetime;
            output.unitstressUpdateDatetime = unitstressUpdateDatetime;
            output.pvpDatetime = pvpDatetime;
            output.pvpLifeBuyDatetime = pvpLifeBuyDatetime;
            output.horLifeBuyDatetime = horLifeBuyDatetime;
            output.horUpdateDatetime = horUpdateDatetime;
            output.survivalContinueDatetime = survivalContinueDatetime;
            output.mstMainDtoList = mstMainDtoList;
            output.status = status;
            output.eof = eof;
            output.errorId = errorId;
            output.errorText = errorText;
            output.serverDatetime = serverDatetime;
            return output;
        }
    }
}
