// Stand-in for uTools.uTweenAlpha: fades from -> to by setting the alpha of the UI Graphics on its object and below it.
using UnityEngine;
using UnityEngine.UI;

namespace uTools
{
	public class uTweenAlpha : uTweener
	{
		public float from = 1f;
		public float to = 1f;

		public float alpha
		{
			get
			{
				Graphic own = GetComponent<Graphic>();
				return own != null ? own.color.a : 1f;
			}
			set
			{
				foreach (Graphic graphic in GetComponentsInChildren<Graphic>(true))
				{
					Color color = graphic.color;
					color.a = value;
					graphic.color = color;
				}
			}
		}

		protected override void OnUpdate(float factor)
		{
			alpha = from + (to - from) * factor;
		}
	}
}
