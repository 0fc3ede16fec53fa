/*
 * Starts the battle scene by creating the battle monsters and then removing the loading canvas
 * that HorReadyDialog created before it loaded this scene.
 */
using UnityEngine;
using JALNEDOR;

public class HorManager : MonoBehaviour
{
	/// <summary>
	/// Battle type, set by HorReadyDialog before the scene loads and read by HorResultDialog.
	/// </summary>
	public static int type;

	[SerializeField]
	private BattleManagerBase bm;

	private void Start()
	{
		if(bm)
			bm.CreateMonster();
		LoadingServiceCanvas.Destroy();
	}
}
