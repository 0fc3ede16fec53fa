// Stand-in for the uTools tween library (namespace uTools): the tween base. An enabled tween plays on the frame loop:
// each Update moves it on by Time.deltaTime / duration, hands the eased factor to the subclass, and at the end disables
// itself and calls onFinished. RePlay starts it again from the beginning; Pause (or enabled = false) stops it.
using UnityEngine;
using UnityEngine.Events;

namespace uTools
{
	public enum PlayDirection
	{
		// from -> to
		Forward,
		// to -> from
		Reverse,
	}

	public enum EaseType
	{
		linear,
		easeOutBack,
	}

	public abstract class uTweener : MonoBehaviour
	{
		public EaseType easeType = EaseType.linear;

		// Seconds one play lasts.
		public float duration = 1f;

		public UnityEvent onFinished = new UnityEvent();

		// How far the current play has gone, 0 to 1.
		private float progress;

		private PlayDirection direction = PlayDirection.Forward;

		public void RePlay(PlayDirection playDirection = PlayDirection.Forward)
		{
			direction = playDirection;
			progress = 0f;
			enabled = true;
		}

		public void Pause()
		{
			enabled = false;
		}

		// Sets the tweened value for factor 0 (from) to 1 (to); eased factors may go past 1.
		protected abstract void OnUpdate(float factor);

		private void Update()
		{
			progress = duration > 0f ? Mathf.Min(1f, progress + Time.deltaTime / duration) : 1f;
			float t = direction == PlayDirection.Forward ? progress : 1f - progress;
			OnUpdate(Ease(t));
			if (progress < 1f) return;
			// Disabled before the listeners run, so that a listener may RePlay this tween.
			enabled = false;
			if (onFinished != null) onFinished.Invoke();
		}

		private float Ease(float t)
		{
			switch (easeType)
			{
				case EaseType.easeOutBack:
					const float overshoot = 1.70158f;
					t -= 1f;
					return t * t * ((overshoot + 1f) * t + overshoot) + 1f;
				default:
					return t;
			}
		}
	}
}
