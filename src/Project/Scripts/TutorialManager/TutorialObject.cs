/*
 * Destroys its GameObject whenever it is enabled while no tutorial is active.
 */
using UnityEngine;

public class TutorialObject : MonoBehaviour
{
	private void OnEnable() {
		if(!TutorialManagerBase.isTutorial)
		{
			DestroyObject (this.gameObject);
		}
	}
}
