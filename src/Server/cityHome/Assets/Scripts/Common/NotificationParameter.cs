/// <summary>
/// 端末のローカル通知ひとつ分の内容
/// </summary>
public class NotificationParameter
{
	public int Id { get; private set; }
	public string Title { get; private set; }
	public string Ticker { get; private set; }
	public string Text { get; private set; }
	/// <summary>通知するまでの時間 (ミリ秒)</summary>
	public int DelayMs { get; private set; }

	public NotificationParameter(int id, string title, string ticker, string text, int delayMs)
	{
		Id = id;
		Title = title;
		Ticker = ticker;
		Text = text;
		DelayMs = delayMs;
	}
}
