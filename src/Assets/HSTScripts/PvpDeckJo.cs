/*
 * Response wrapper holding the opponent decks and a searchCount value.
 */
using System.Collections.Generic;

public class PvpDeckJo : CommonJoExtentions	{

	public List<PvpDeckDto> pvpDeckDtoList;
	public int searchCount;
}
