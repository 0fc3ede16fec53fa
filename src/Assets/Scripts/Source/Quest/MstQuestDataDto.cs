using System;

[Serializable]
public class MstQuestDataDto : CommonJoExtentions
{
    public int groupId;

    public float x;

    public float y;

    public int wall;

    public int visibleFlag;

    // 出現条件の編成番号（"1,2"）
    public string releaseId;
}
