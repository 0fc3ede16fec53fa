// Stand-in for uTools.uTweenScale: scales its transform from -> to (local scale).
using UnityEngine;

namespace uTools
{
	public class uTweenScale : uTweener
	{
		public Vector3 from = Vector3.one;
		public Vector3 to = Vector3.one;

		protected override void OnUpdate(float factor)
		{
			transform.localScale = from + (to - from) * factor;
		}
	}
}
