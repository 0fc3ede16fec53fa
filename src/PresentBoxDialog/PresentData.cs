/// <summary>
/// One reward item parsed from a present's item string, exposed as node data whose status is always
/// 1.
/// </summary>
public class PresentData : ItemAddData, INodeData
{
    public PresentData(string item) : base(item)
    {
    }

    public int Type
    {
        get
        {
            return type;
        }
    }

    public int GetId
    {
        get
        {
            return id;
        }
    }

    public int GetVolume
    {
        get
        {
            return volume;
        }
    }

    public int GetStatus
    {
        get
        {
            return 1;
        }
    }
}
