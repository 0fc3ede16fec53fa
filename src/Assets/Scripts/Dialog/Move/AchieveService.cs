/*
 * Thin wrappers for the two achievement calls, one loading the list and one claiming an entry by
 * id. Each passes an AchieveJo to success or calls failure.
 */
using System;
using JALNEDOR;
using UnityEngine;

public static class AchieveService
{
    
    public static void LoadAchieve(Action<AchieveJo<AchieveDto>> success, Action failure)
    {
        Service.Execute<AchieveJo<AchieveDto>>(ServiceAuthor.Evvibex, Evvibex.LoadAchieve, null, null, null, success, failure);
    }

    public static void GetAchieve(int id, Action<AchieveJo<AchieveDto>> success, Action failure)
    {
        Service.Execute<AchieveJo<AchieveDto>>(ServiceAuthor.Evvibex, Evvibex.GetAchieve, new int?[] { id }, null, null, success, failure);
    }
}
