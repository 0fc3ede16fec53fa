/// <summary>
/// Element data row linking an attack and a target with a rate.
/// </summary>
public class MstElementDataDto : CommonJoExtentions
{
    public int id;

    public int attack;

    public int target;

    public double rate;
}
