using System;
using System.Collections.Generic;

[Serializable]
public class NoticeJo : CommonJoExtentions
{
	public List<NoticeDto> noticeDtoList;
}
