/// <summary>
/// Holds the current country code and its string table, both set up lazily: Country falls back to
/// "jp" when unset or empty, and Language picks the Japanese table for "jp" and English for any
/// other code, then caches it until ChangeLanguage clears it.
/// </summary>
public static class MstText
{

	/// <summary>
	/// 言語設定用
	/// </summary>
	private static string _country;

	/// <summary>
	/// 現在の国設定。どの国か。
	/// </summary>
	/// <value>The country.</value>
	public static string Country
	{
		get
		{
			if (string.IsNullOrEmpty (_country))
			{
				_country = "jp";
			}
			return _country;
		}
		
		private set
		{
			_country = value;
		}
	}

	/// <summary>
	/// 言語データ
	/// </summary>
	private static string[] _language;

	/// <summary>
	/// 現在の国設定に対応した文字列。
	/// </summary>
	/// <value>The language.</value>
	public static string[] Language
	{
		get
		{
			if (_language == null)
			{
				switch (Country)
				{
				case "jp":
					_language = Japanese;
					break;
					
				default:
					_language = English;
					break;
				}
			}
			return _language;
		}

		private set
		{
			_language = value;
		}
	}


	/// <summary>
	/// 言語設定を切り替える
	/// </summary>
	/// <param name="country">Country.</param>
	public static void ChangeLanguage(string country)
	{ 
		// The cache is cleared before the country changes, so the next Language read builds the
		// table for the new code.
		Language = null;
		Country = country;
	}
	
	private static string[] Japanese
	{
		get
		{
			return new string[]
			{
			};
		}
	}
	
	private static string[] English
	{
		get
		{
			return new string[]
			{
			};

		}
	}
}
