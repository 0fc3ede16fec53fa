public enum Language {
	Japanese = 0,
	English = 1,
}

public static class LanguageExt {

	/// <summary>
	/// サーバーに保存する言語コード
	/// </summary>
	public static string ToName(this Language _language) {
		switch(_language) {
		case Language.English:
			return "en";
		default:
			return "jp";
		}
	}
}
