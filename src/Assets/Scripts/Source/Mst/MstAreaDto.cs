/// <summary>
/// Area master row: type, difficulty and name.
/// </summary>
public class MstAreaDto : CommonJoExtentions
{
    public int id;

    public int type;

    public int difficulty;

    public string name;
}
