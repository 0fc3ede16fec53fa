/*
 * Achievement dialog built on the reward scroll base and wired to AchieveService's load and claim
 * calls. Open decides whether to refetch and moves the tutorial step forward. Set picks the
 * starting tab from the claimable entries. A click saves the current life and level, so a
 * successful claim can show a level-up measured against them.
 */
using System;
using JALNEDOR;
using UnityEngine;
using UnityEngine.UI;

public class AchieveDialog : RewardScrollDialogBase<AchieveContent, AchieveDto, AchieveJo<AchieveDto>>
{


    /**************************************************
    * property
    **************************************************/

    protected override Action<Action<AchieveJo<AchieveDto>>, Action> ServiceLoad { get { return AchieveService.LoadAchieve; } }
    protected override Action<int, Action<AchieveJo<AchieveDto>>, Action> ServiceGet { get { return AchieveService.GetAchieve; } }

    private int oldLife;
    private int oldLevel;
    private static bool Load;
    /**************************************************
    * function
    **************************************************/

    public override void Open()
    {
        // Load is static, so a fetch is requested on the first open in this process or whenever
        // the user's achieveDialogFlag is 1. Otherwise connection is false.
        if (!Load || CityDataManager.User.achieveDialogFlag == 1)
        {
            Load = true;
            connection = true;
        }
        else
        {
            connection = false;
        }
        base.Open();
        DebugDisplay.AddText("isTutorial:" + TutorialManagerBase.isTutorial.ToString());
        if (TutorialManagerBase.isTutorial)
        {
            TutorialManagerCity1.SetIndex(20);
            DebugDisplay.AddText("tmc.SetIdx(20):OK");
        }
    }

    public override void Close()
    {
        base.Close();
        if (TutorialManagerBase.isTutorial)
        {
            TutorialManagerCity1.SetIndex(TutorialManagerBase.tutorialIdx + 1);
        }
    }

    public void Set(AchieveType type)
    {
        base.Set((int)type);
    }

    public override void Set()
    {
        JsonObject = JsonObject;
        int? active = null;
        // activeType starts at the number of AchieveType names plus one and acts as a ceiling. It
        // drops to the smallest type that has a claimable entry and a matching content. Claimable
        // entries of types 3 and 1 select the content for type 1. If nothing is claimable, active
        // stays null.
        int? activeType = (Enum.GetNames(typeof(AchieveType)).Length) + 1;
        for (int i = 0, imax = JsonObject.DataList.Count; i < imax; i++)
        {
            AchieveDto dto = JsonObject.DataList[i];
            if (dto == null || dto.GetStatus != 1) continue;
            int type = JsonObject.DataList[i].Type;
            if (activeType != null && (int)activeType > type)
            {
                for (int j = 0, jmax = _content.Length; j < jmax; j++)
                {
                    AchieveContent content = _content[j];
                    if (content == null) continue;
                    if ((int)content.AchieveType == type)
                    {
                        activeType = type;
                        active = j;
                        break;
                    }
                }
            }
        }
        base.Set(active);
    }

    protected override void ServiceGetSuccess(AchieveJo<AchieveDto> jo)
    {
        if (TutorialManagerBase.isTutorial)
        {
            TutorialManagerCity1.SetIndex(TutorialManagerBase.tutorialIdx + 1);
        }
        base.ServiceGetSuccess(jo);
        // The level-up window appears only if the claim raised the level above the value saved in
        // OnClick. It is given the life from before the claim.
        if (oldLevel < CityDataManager.User.level)
        {
            lud.SetInfo(CityDataManager.User.level, oldLife);
        }
    }

    /// <summary>
    /// Saves life and level before the base claim, so ServiceGetSuccess can compare against them.
    /// </summary>
    protected override void OnClick(INodeData data)
    {
        if (data == null) { return; }
        oldLife = CityDataManager.User.life;
        oldLevel = CityDataManager.User.level;
        base.OnClick(data);
    }
}
