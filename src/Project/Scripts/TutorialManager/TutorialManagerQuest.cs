/*
 * Runs the in-quest tutorial under tutorialId 2 while progress is below 10. It uses
 * inspector-assigned tps and picks no starting step.
 */
using JALNEDOR;
using UnityEngine;
using uTools;

public class TutorialManagerQuest : TutorialManagerBase
{
	#region Method

	public override void Start()
	{
		if(CityDataManager.User.tutorialProgress >= 10)
		{
			this.gameObject.SetActive (false);
			return;
		}
		tutorialId = 2;
		base.Start();
	}

	public override void SetIdx(int _idx)
	{
		if(_idx <= tutorialIdx) return;
		base.SetIdx (_idx);
		switch(_idx)	
		{
		case 1://オートについて
			tps[0].SetInfo (_idx, this);
			tps[0].gameObject.SetActive (true);
			// Pauses game time; the panel still types on unscaled time, and step 2 restores a time
			// scale of 1.
			UnityEngine.Time.timeScale = 0;
			break;

		case 2:
			tps[0].gameObject.SetActive (false);
			UnityEngine.Time.timeScale = 1;
			break;
		}
	}



	#endregion
}
