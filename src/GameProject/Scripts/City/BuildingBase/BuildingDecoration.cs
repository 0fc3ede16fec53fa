/*
 * Decoration building that runs its sale countdown with its own `BuildingTimer` in `Update` rather
 * than a ConstructionBuilding. At expiry it removes the timer and shows the completion notice, and
 * a tap then sells the building.
 */
using UnityEngine;
using System;

public class BuildingDecoration : BuildingBase
{
	protected override void LoadSale()
	{
		GameObject obj;
		obj = Instantiate (timer);
		
		bt = obj.GetComponent<BuildingTimer>();
		bt.transform.SetParent(timerArea.transform, false);
		bt.target = timerPosition.transform;
		bt.cc = cc;
		buildTime = Tbl.startDatetime.AddSeconds(mst.saleTime);
		buildTimeAll = mst.saleTime;
		isConstruction = true;
	}
	
	protected override void Update()
	{
		// Once the notice exists, the check stops repeated completion.
		if (isConstruction && uiNotice == null)
		{
			DateTime nowTime = Service.ServerTime;
			if(buildTime <= nowTime)
			{
				FinishConstructionFlag();
				bu.DeleteSkipButton(this);
			}
			else
			{
				TimeSpan ts = buildTime - nowTime;
				bt.SetTime((float)ts.TotalSeconds,buildTimeAll);
			}
		}
	}
	
	public override void FinishConstruction()
	{
		FinishConstructionFlag();	
	}

	public override void FinishConstructionFlag()
	{
		// The timer may already be gone when finishing early.
		if (bt != null && bt.gameObject != null)
		{
			Destroy (bt.gameObject);
        }
		base.FinishConstructionFlag ();
    }
}
