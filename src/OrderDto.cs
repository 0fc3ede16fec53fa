using System;

[Serializable]
public class OrderDto : INodeData
{
  public int tblId;
  public int groupId;
  public int count;
  public int needCount;
  // 0:未達成 1:達成
  public int finish;
  // グループの報酬受け取り可能（OrderListDialogが設定）
  public int get;
  public int guestUnitId;
  public int imageId;
  public int shortcutDiamond;
  public string description;
  // 報酬（"type_id_volume,..."）
  public string reward;

  public int Type { get { return groupId; } }
  public int GetId { get { return tblId; } }
  public int GetVolume { get { return count; } }
  public int GetStatus { get { return finish; } }
}
