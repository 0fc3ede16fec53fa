using System;

/// <summary>
/// お知らせの読み込みと既読
/// </summary>
public static class NoticeService
{
	public static void LoadNotice(Action<NoticeJo> success, Action failure)
	{
		ServiceAuthor author = ServiceAuthor.Peltetix;
		Enum product = Peltetix.LoadNotice;
		Service.Execute<NoticeJo>(author, product, null, null, null, success, failure);
	}

	/// <summary>お知らせ (tblNoticeId) を開いた (既読にする)</summary>
	public static void OpenNotice(int tblNoticeId, Action<NoticeJo> success, Action failure)
	{
		ServiceAuthor author = ServiceAuthor.Peltetix;
		Enum product = Peltetix.OpenNotice;
		int?[] integers = new int?[] { tblNoticeId };
		Service.Execute<NoticeJo>(author, product, integers, null, null, success, failure);
	}
}
