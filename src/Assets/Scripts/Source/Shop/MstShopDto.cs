using System;

[Serializable]
public class MstShopDto : CommonJoExtentions
{
    // 1:時間で品揃えが更新されるタブ
    public int updateFlag;

    // 更新間隔（時間）
    public int updateSpan;
}
