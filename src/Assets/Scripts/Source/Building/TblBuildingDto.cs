/*
 * Serializable row for one placed building: its master id, menu values, state, position and times.
 */
using System;

[Serializable]
public class TblBuildingDto : CommonJoExtentions
{
    public int id;

    public int buildingId;

    public int buildingMenuId;

    public int buildingMenuValue;

    public int buildingMenuValue2;

    public int buildingState;

    public double positionX;

    public double positionY;

    public DateTime startDatetime;

    public DateTime insertDatetime;

    /// <summary>
    /// Orders by buildingId only; rows that share a buildingId compare equal, so their relative
    /// order after a sort is not fixed.
    /// </summary>
    public static int Compare(TblBuildingDto a, TblBuildingDto b)
    {
        if (a.buildingId < b.buildingId)
        {
            return -1;
        }

        if (a.buildingId > b.buildingId)
        {
            return 1;
        }

        return 0;
    }
}
