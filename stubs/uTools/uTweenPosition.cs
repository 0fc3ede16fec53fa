// Stand-in for uTools.uTweenPosition: moves its transform from -> to (local position, or world position when worldSpace is set).
using UnityEngine;

namespace uTools
{
	public class uTweenPosition : uTweener
	{
		public Vector3 from;
		public Vector3 to;

		// Set on tweens whose from/to are world positions (as a prefab holds it).
		public bool worldSpace;

		protected override void OnUpdate(float factor)
		{
			Vector3 value = from + (to - from) * factor;
			if (worldSpace)
			{
				transform.position = value;
			}
			else
			{
				transform.localPosition = value;
			}
		}
	}
}
