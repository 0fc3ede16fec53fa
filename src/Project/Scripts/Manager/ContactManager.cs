/// <summary>
/// お問い合わせ先
/// </summary>
public static class ContactManager
{
	/// <summary>お問い合わせのメールアドレス (ログイン時にサーバーのマスタから設定される)</summary>
	public static string MailAddress { get; set; }
}
