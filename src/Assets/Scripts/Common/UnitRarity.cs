/*
 * Holds three nullable integers that are fixed at construction and read back through getters;
 * overlap stays null unless it is passed in.
 */
using UnityEngine;

public class UnitRarity
{
  private int? _need;
  private int? _cost;
  private int? _overlap;

  public UnitRarity(int? need, int? cost, int? overlap = null)
  {
    this._need = need;
    this._cost = cost;
    this._overlap = overlap;
  }

  public int? getNeed()
  {
    return this._need;
  }

  public int? getCost()
  {
    return this._cost;
  }

  public int? getOverlap()
  {
    return this._overlap;
  }
}
