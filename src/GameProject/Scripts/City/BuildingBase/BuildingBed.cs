/*
 * Bed building: choosing the menu opens unit selection. Finishing an action reports to the server
 * and puts the returned units back into the house. Its monsters alternate between the "Win" and
 * "Idle" triggers.
 */
using UnityEngine;

public class BuildingBed : BuildingBase
{
	private string[] animationName = new string[]{"Win", "Idle"};
	private float[] animationCount = new float[]{2.0f, 10.0f};
	private int animationIdx = 0;
	private float animationTime = 0.0f;

	
    //寝床に暇そうなモンスター選択画面を出す
    public override void SelectMenu()
	{
        base.SelectMenu();
		bu.SelectUnit();
	}

    //ユニットの回復時間をセット(未使用)
    public override void StartAction(MstBuildingMenuDto _bm)
	{
        base.StartAction(_bm);
	}

    //通信を送ってユニットが戻ってきたときに呼ばれる(未使用)
    public override void FinishAction()
	{
        base.FinishAction();
		Service.Execute<FinishBuildingMenuResult>(ServiceAuthor.Cytevel, Cytevel.FinishBuildingMenu, new int?[]{Tbl.id}, null, null, true, ResultFinishBuildingMenuResult, () => 
        {
            Debug.Log("Failure");
        });
	}

	private void ResultFinishBuildingMenuResult(FinishBuildingMenuResult _fbm)
	{
		Tbl = _fbm.building;
        Debug.Log(bm.name + " 完了");
        // Each returned unit is stored and added to the house one at a time.
        for (int i = 0, max = _fbm.unitList.Count; i < max; ++i)
        {
			CityDataManager.UpdateTblUnit (_fbm.unitList[i]);
            BuildingHouse.AddUnit(new int[]{_fbm.unitList[i].id});
        }
	}
	
	private int animationNum
	{
		get
		{
			return 2;
		}
	}
	
	protected override void UpdateMonsterAnimation()
	{
		base.UpdateMonsterAnimation();
		animationTime -= Time.deltaTime;
		if (animationTime <= 0.0f)
		{
			// Cycles 0→1→0: "Idle" runs for 10 s, then "Win" for 2 s. Because `animationTime`
			// starts at 0, the first frame switches to "Idle".
			animationIdx = (animationIdx + 1) % animationNum;
			animationTime = animationCount[animationIdx];
			for (int i = 0, max = (mas == null ? 0 : mas.Length); i < max; ++i)
			{
				mas[i].SetTrigger(animationName[animationIdx]);
			}
		}
	}
}
