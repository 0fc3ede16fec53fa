/*
 * Declares a scaling dialog with no behaviour beyond its DialogScale base.
 */
using UnityEngine;
using UnityEngine.UI;

public class MonsterSortDialog : DialogScale
{
}
