/*
 * Item entry holding a type, an id, a volume and a previous id, built empty, from fields, from an
 * item row or from a compact string.
 */
using System;

public class ItemAddData : CommonJoExtentions
{
    public int type;

    public int id;

    public int volume;

    public int beforeChangeId;

    public ItemAddData()
    {
    }

    /// <summary>
    /// Parses "type_id_volume": "1_25_3" gives type 1, id 25 and volume 3. Null, empty or fewer
    /// than three parts leave every field 0, extra parts are ignored, and a part that does not
    /// parse sets its field to 0.
    /// </summary>
    public ItemAddData(string item)
    {
        if (string.IsNullOrEmpty(item))
        {
            return;
        }

        string[] splitItemString = item.Split(new string[]
        {
            "_"
        }, StringSplitOptions.None);

        if (splitItemString == null || splitItemString.Length < 3)
        {
            return;
        }

        int.TryParse(splitItemString[0], out type);
        int.TryParse(splitItemString[1], out id);
        int.TryParse(splitItemString[2], out volume);
        beforeChangeId = 0;
    }

    public ItemAddData(int type, int id, int volume, int beforeChangeId)
    {
        this.type = type;
        this.id = id;
        this.volume = volume;
        this.beforeChangeId = beforeChangeId;
    }

    /// <summary>
    /// Copies mstType, mstId and volumeCurrent; beforeChangeId stays 0, and a null row leaves all
    /// fields 0.
    /// </summary>
    public ItemAddData(TblItemDto tblItemDto)
    {
        if (tblItemDto == null)
        {
            return;
        }

        type = tblItemDto.mstType;
        id = tblItemDto.mstId;
        volume = tblItemDto.volumeCurrent;
    }
}
