/*
 * Two shapes of one rating record. MstRatingDto holds the content fields plus status, eof, the
 * error fields and server time. The serializable MstRatingDtoMirror, a CommonJoExtentions
 * subclass, holds the content fields and a list of MstRatingDto.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MstRatingDto {

	public int		id;
	public int	category;
	public int			value;
	public int			interval;
	public int		mstType;
	public int		mstId;
	public int			volume;
	public string	title;
	public string	message;
	public string	positive;
	public string	later;
	public string	negative;
	public string	url;

	public bool	status;
	public bool	eof;

	public string	errorId;
	public string	errorText;
	public DateTime	serverDatetime;
}

[Serializable]
public class MstRatingDtoMirror : CommonJoExtentions	{

	public List<MstRatingDto> mstRatingDtoList;

	public int id;
	public int category;
	public int value;
	public int interval;
	public int mstType;
	public int mstId;
	public int volume;
	public string title;
	public string message;
	public string positive;
	public string later;
	public string negative;
	public string url;
}
