/*
 * Serializable building master row covering category, type, level, image level, unlock level,
 * required item, buy, build and sale terms, plus a comparison for sorting.
 */
using System;

[Serializable]
public class MstBuildingDto : CommonJoExtentions
{
    public int id;

    public int category;

    public int type;

    public int level;

    public int imageLevel;

    public string name;

    public string description;

    public int unlockUserLevel;

    public int needItemId;

    public int needItemCount;

    public int buyType;

    public int buyPrice;

    public int buildTime;

    public int saleType;

    public int salePrice;

    public int saleTime;

    /// <summary>
    /// Sorts ascending by type, then imageLevel, then id: types 2 and 1 put type 1 first, and equal
    /// type and imageLevel fall back to id.
    /// </summary>
    public static int CompareFromTypeAndImage(MstBuildingDto a, MstBuildingDto b)
    {
        if (a.type < b.type)
        {
            return -1;
        }

        if (a.type > b.type)
        {
            return 1;
        }

        if (a.imageLevel < b.imageLevel)
        {
            return -1;
        }

        if (a.imageLevel > b.imageLevel)
        {
            return 1;
        }

        if (a.id < b.id)
        {
            return -1;
        }

        if (a.id > b.id)
        {
            return 1;
        }

        return 0;
    }
}
