/*
 * On start, asks the assigned battle manager to create its monster if one is set, then calls
 * LoadingServiceCanvas.Destroy.
 */
using UnityEngine;

public class ExtraManager : MonoBehaviour {

	public static MstQuestDto questDto;

	public ExtraManager() {
	}



	[SerializeField]
	private BattleManagerBase bm;

	void Start() {
		if (bm) {
			bm.CreateMonster ();
		}
		LoadingServiceCanvas.Destroy ();
	}


}
