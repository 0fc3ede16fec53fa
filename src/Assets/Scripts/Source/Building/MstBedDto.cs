/*
 * Serializable bed master row: an id and its rate.
 */
using System;

[Serializable]
public class MstBedDto : CommonJoExtentions
{
    public int id;

    public double rate;
}
