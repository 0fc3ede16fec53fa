/*
 * Response bundling one user row, one building row and one item row.
 */
using System;

[Serializable]
public class UserBuildingJo : CommonJoExtentions
{
    public TblUserDto user;

    public TblBuildingDto building;

    public TblItemDto item;
}
