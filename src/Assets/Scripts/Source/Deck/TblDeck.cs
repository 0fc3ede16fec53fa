/*
 * List of deck rows received from the server.
 */
using System.Collections.Generic;

public class TblDeck : CommonJoExtentions
{
    public List<TblDeckDto> list;
}
