// Stand-in for uTools.uTweenAnchoredPosition: moves its RectTransform's anchoredPosition from -> to.
using UnityEngine;

namespace uTools
{
	public class uTweenAnchoredPosition : uTweener
	{
		public Vector2 from;
		public Vector2 to;

		protected override void OnUpdate(float factor)
		{
			RectTransform rect = transform as RectTransform;
			if (rect != null) rect.anchoredPosition = from + (to - from) * factor;
		}
	}
}
