using UnityEngine;

/// <summary>
/// ファイルの置き場所
/// </summary>
public static class FileExtensions
{
	/// <summary>アプリが読み書きできる保存先 (末尾に / が付く)</summary>
	public static string SaveStorageDirectory
	{
		// Callers add a file name directly, e.g. SaveStorageDirectory + "Referrer.txt".
		get { return Application.persistentDataPath + "/"; }
	}
}
