// Stand-in for uTools.uTweenSizeDelta: resizes its RectTransform (sizeDelta) from -> to.
using UnityEngine;

namespace uTools
{
	public class uTweenSizeDelta : uTweener
	{
		public Vector2 from;
		public Vector2 to;

		protected override void OnUpdate(float factor)
		{
			RectTransform rect = transform as RectTransform;
			if (rect != null) rect.sizeDelta = from + (to - from) * factor;
		}
	}
}
