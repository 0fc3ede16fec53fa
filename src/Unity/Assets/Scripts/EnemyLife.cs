/*
 * Shows an enemy's remaining life as a fill ratio and restarts the fade tween each update.
 */
using uTools;
using UnityEngine;
using UnityEngine.UI;

public class EnemyLife : MonoBehaviour
{
	[SerializeField]
	private Image gauge;

	[SerializeField]
	private uTweenAlpha tween;

	public void SetLife(int _life, int _lifeMax) {
		gauge.fillAmount = _life / (float)_lifeMax;
		tween.Pause();
		tween.RePlay(PlayDirection.Forward);
	}
}
