using System;

/// <summary>
/// ユーザーの登録・ログイン・読み込み
/// </summary>
public static class UserService
{
	/// <summary>
	/// 新しいユーザーを登録する (選んだ言語も送る)。結果の generateId がこの端末のユーザーIDになる
	/// </summary>
	public static ServiceStack<TblUserDtoMirror> RegisterUser(Action<TblUserDtoMirror> success, Action failure)
	{
		ServiceAuthor author = ServiceAuthor.Evvibex;
		Enum product = Evvibex.RegisterUser;
		// Sends the language chosen in ClickLanguage, so it must be set before registering.
		string[] strings = new string[] { CityDataManager._language.ToName() };
		return Service.Execute<TblUserDtoMirror>(author, product, null, strings, null, success, failure);
	}

	/// <summary>
	/// TitleManager keeps the returned handle in login and sets it to null on failure.
	/// </summary>
	public static ServiceStack<TblUserDtoMirror> LoginUser(Action<TblUserDtoMirror> success, Action failure)
	{
		ServiceAuthor author = ServiceAuthor.Evvibex;
		Enum product = Evvibex.LoginUser;
		return Service.Execute<TblUserDtoMirror>(author, product, null, null, null, success, failure);
	}

	public static ServiceStack<TblUserDtoMirror> LoadUser(Action<TblUserDtoMirror> success, Action failure)
	{
		ServiceAuthor author = ServiceAuthor.Evvibex;
		Enum product = Evvibex.LoadTblUser;
		return Service.Execute<TblUserDtoMirror>(author, product, null, null, null, success, failure);
	}
}
