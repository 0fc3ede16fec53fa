/*
 * Runs the follow-up city tutorial under tutorialId 3. It starts only when tutorialProgress is
 * exactly 10. It moves forward from step 0 to 8 with the same backdrop, cover, panel and
 * camera-tween pattern as the first city tutorial. At step 8 it ends the tutorial and calls
 * CheckOpen on the login reward dialog when one is assigned.
 */
using JALNEDOR;
using System.Linq;
using UnityEngine;
using uTools;

public class TutorialManagerCity2 : TutorialManagerBase
{
	#region Field

	[SerializeField]
	private CityCamera cc;

	private uTweenPosition tweenPos;

	[SerializeField]
	private GameObject uiCover;

	[SerializeField]
	private BuildingCreator bc;

	[SerializeField]
	private WorldToScreenObject wtso;

	[SerializeField]
	private GameObject tutorialObject;



	#endregion

	[SerializeField]
	private RewardLoginDialog rld;

	#region Property
	public static TutorialManagerCity2 Instance { get; private set; }

	#endregion

	#region Method

	public override void Start()
	{
		if(CityDataManager.User.tutorialProgress != 10)
		{
			this.gameObject.SetActive (false);
			return;
		}
		Instance = this;
		tutorialId = 3;
		base.Start();
		cc.SetFinishZoom (SetIdx);
		GameObject tg = Instantiate (tutorialObject);
		tg.transform.SetParent (this.transform, false);

		tps = tg.GetComponentsInChildren<TutorialParts> (true);

		tweenPos = cc.gameObject.GetComponent<uTweenPosition> ();

		wtso.gameObject.SetActive (false);

		// Only progress 10 reaches this switch, so the tutorial always starts at step 0.
		switch(CityDataManager.User.tutorialProgress)
		{
		case 10:
			SetIdx(0);

			break;


		}
	}

	public static void SetIndex(int index)
	{
		if (Instance == null)
		{
			return;
		}
		Instance.SetIdx(index);
	}

	public override void SetIdx(int _idx)
	{
		// Same forward-only rule as the first city tutorial: another tutorial id, or a step at or
		// below the current one, is ignored without logging.
		if(TutorialManagerBase.tutorialId != 3 || _idx <= TutorialManagerBase.tutorialIdx) return;
		base.SetIdx (_idx);



		switch(_idx)	
		{
		case 0:
			back.SetActive(true);
			back.transform.SetLocalPosition(backOutPos);
			break;

		case 1://遺跡説明
			tps[0].gameObject.SetActive (true);
			tps [0].SetInfo (_idx, this);
			break;

		case 2://アイテムボタン解放説明
			tps[0].gameObject.SetActive (false);
			back.SetActive(false);
			uiCover.SetActive (true);

			wtso.gameObject.SetActive (true);
			// Index 0 requires at least one Summon building.
			wtso.target = bc.LoadBuildingFromType (BuildingType.Summon) [0].transform;
			tweenPos.from = tweenPos.transform.position;
			tweenPos.to = wtso.target.position;
			tweenPos.RePlay (PlayDirection.Forward);
			break;

		case 3:
			wtso.gameObject.SetActive (false);
			uiCover.SetActive (false);
			break;

		case 4://UR被り説明
			tps [1].gameObject.SetActive (true);
			tps [1].SetInfo (_idx, this);
			break;

		case 5:
			tps [1].gameObject.SetActive (false);
			back.SetActive(true);
			back.transform.SetLocalPosition(backPos[0]);
			break;

		case 6:
			back.SetActive (false);
			break;

		case 7://HP説明
			tps [2].gameObject.SetActive (true);
			tps [2].SetInfo (_idx, this);
			break;

		case 8:
			tps [2].gameObject.SetActive (false);
			// FinishTutorial clears the shared statics and deactivates this object. The method
			// still continues, so the reward dialog check runs afterwards.
			FinishTutorial ();
			if (rld != null) rld.CheckOpen ();
			break;
		}
	}



	#endregion
}
