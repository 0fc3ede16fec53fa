using UnityEngine;

/// <summary>
/// 街の建物 (target) の位置に UI を重ね、カメラのズームに合わせて大きさも変える
/// </summary>
public class WorldToScreenCityObject : WorldToScreenObject
{
	[HideInInspector]
	public CityCamera cc;

	protected override void LateUpdate()
	{
		base.LateUpdate();
		if (cc != null)
		{
			this.transform.SetLocalScale(Mathf.Lerp(1f, 0.75f, cc.CameraScaleRate()));
		}
	}
}
