/// <summary>
/// Element master row: an id and a display name.
/// </summary>
public class MstElementDto : CommonJoExtentions
{
    public int id;

    public string name;
}
