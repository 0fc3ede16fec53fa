using System;

[Serializable]
public class NoticeDto
{
	public int tblNoticeId;
	public string title;
	public string description;
	// 0:未読 1:既読
	public int open;
	// 添付アイテム
	public int mstType;
	public int mstId;
	public int volume;
	public DateTime startDatetime;
	public DateTime endDatetime;
}
