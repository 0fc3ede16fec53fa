using System;

[Serializable]
public class MstQuestDto : CommonJoExtentions
{
    public int id;

    public int areaId;

    public int no;

    // 1:ノーマル 2:ハード 3:サバイバル
    public int difficulty;

    public string name;

    public int needLife;

    public int dayLimit;

    public int totalLimit;

    public int dayResetLimit;

    public int rewardPercentGroup;

    public int rewardWeightId;

    public int userExp;

    public int unitExp;

    public int bg1;

    public int bg2;

    public int bg3;

    public int bg4;

    public int distance;

    public int timeLimit;

    public int dataGroupId;

    // 背景番号（奥行き順 1～4）
    public int[] bg
    {
        get
        {
            return new int[] { bg1, bg2, bg3, bg4 };
        }
    }
}
