/*
 * Serializable row pairing a login reward with a typed item and its volume.
 */
using System;

[Serializable]
public class MstRewardLoginDataDto
{
    public int id;
    public int loginRewardId;
    public int mstType;
    public int mstId;
    public int volume;
}
