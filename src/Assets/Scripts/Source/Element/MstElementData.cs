/*
 * List of element-data rows received from the server.
 */
using System.Collections.Generic;

public class MstElementData : CommonJoExtentions
{
    public List<MstElementDataDto> list;
}
