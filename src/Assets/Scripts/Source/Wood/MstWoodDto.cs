using System;

[Serializable]
public class MstWoodDto : CommonJoExtentions
{
    public int itemId;

    public int value;
}
