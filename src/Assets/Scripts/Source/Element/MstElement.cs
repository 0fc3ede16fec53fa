/*
 * List of element master rows received from the server.
 */
using System.Collections.Generic;

public class MstElement : CommonJoExtentions
{
    public List<MstElementDto> list;
}
