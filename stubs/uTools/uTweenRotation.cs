// Stand-in for uTools.uTweenRotation: turns its transform from -> to (local Euler angles, in degrees).
using UnityEngine;

namespace uTools
{
	public class uTweenRotation : uTweener
	{
		public Vector3 from;
		public Vector3 to;

		protected override void OnUpdate(float factor)
		{
			transform.localEulerAngles = from + (to - from) * factor;
		}
	}
}
