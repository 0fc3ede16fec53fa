/*
 * List of area master rows received from the server.
 */
using System.Collections.Generic;

public class MstArea : CommonJoExtentions
{
    public List<MstAreaDto> list;
}
