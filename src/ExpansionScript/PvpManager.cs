/*
 * On scene start, asks the assigned battle manager to create monsters if one is set, then removes
 * the loading overlay.
 */
using UnityEngine;

public class PvpManager : MonoBehaviour
{
	#region public field
	public static MstQuestDto questDto;
	#endregion //public field

	#region SerializeField filed
	[SerializeField]
	private BattleManagerBase bm;
	#endregion //SerializeField filed

	#region MonoBehaviour method
	void Start()
	{

		if (bm)
		{
			bm.CreateMonster();
		}

		LoadingServiceCanvas.Destroy();
	}
	#endregion //MonoBehaviour method

}
