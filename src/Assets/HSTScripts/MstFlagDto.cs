using System;
using UnityEngine;

/// <summary>
/// Server reply with status, eof, error fields and server time.
/// </summary>
public class MstFlagDto {

	//フラグ（メンテナンス、お知らせ）
	public int category;
	//O	メンテナンスまたはお知らせのバージョン（念のため）
	public string version	= null;
	//O	タイトル
	public string title	= null;
	//O	メッセージ
	public string message	= null;
	//O	ボタンタイトル
	public string button	= null;
	//	URL	
	public string url	= null;

	//	status	
	public bool status;

	//	eof	
	public bool eof;

	//	errorId	サーバーエラー用
	public string errorId;
	//	errorText	
	public string errorText;

	//	サーバー日時 
	public DateTime serverDatetime;
}

/// <summary>
/// Holds only the content fields, with no status, error or time.
/// </summary>
[Serializable]
public class MstFlagDtoMirror : CommonJoExtentions	{

	//フラグ（メンテナンス、お知らせ）
	public int category;
	//O	メンテナンスまたはお知らせのバージョン（念のため）
	public string version	= null;
	//O	タイトル
	public string title	= null;
	//O	メッセージ
	public string message	= null;
	//O	ボタンタイトル
	public string button	= null;
	//	URL	
	public string url	= null;
}
