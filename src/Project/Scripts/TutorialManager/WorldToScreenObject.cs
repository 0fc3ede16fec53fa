using UnityEngine;

/// <summary>
/// フィールド上の target の位置に、UI のオブジェクトを重ねて表示し続ける
/// </summary>
public class WorldToScreenObject : MonoBehaviour
{
	[HideInInspector]
	public Transform target;

	/// <summary>
	/// Runs in LateUpdate so it follows the target after this frame's movement has been applied.
	/// </summary>
	protected virtual void LateUpdate()
	{
		if (target == null || Camera.main == null)
		{
			return;
		}
		Vector3 screenPoint = Camera.main.WorldToScreenPoint(target.position);
		// x and y are screen pixels for the target. z is dropped so the UI stays on its own plane.
		this.transform.position = new Vector3(screenPoint.x, screenPoint.y, 0);
	}
}
