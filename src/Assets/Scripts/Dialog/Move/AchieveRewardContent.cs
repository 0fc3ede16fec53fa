/*
 * List of the reward entries attached to one achievement row.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchieveRewardContent : ContentBase<MstRewardAchieveData>
{

    /**************************************************
    * function
    **************************************************/

}
