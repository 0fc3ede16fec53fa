/*
 * Dialog that fades its panel in and out with an alpha tween, blocking touches while each fade
 * runs and deactivating the object after the close fade ends.
 */
using UnityEngine;
using uTools;
using UnityEngine.Events;
using System.Linq;

public class DialogAlpha : DialogBase
{
	[SerializeField]
	protected uTools.uTweenAlpha dialog;
	public UnityEvent openEvent;
	public UnityEvent closeEvent;

	protected float backAlpha { get{return 1f;} }
	protected virtual void Reset ()
	{
		dialog = transform.FindDeep ("Dialog").GetComponent<uTweenAlpha> ();
	}
	
	protected bool isOpen = false;
	public virtual void Open ()
	{
		// isOpen turns repeated Open calls into no-ops, and Close does the same while the dialog
		// is closed.
		if (isOpen) return;
		isOpen = true;

		TouchInvalid.On ();

		gameObject.SetActive (true);
		
		if (dialog != null)
		{
			dialog.from = 0f;
			dialog.to = backAlpha;
			dialog.onFinished = null;
			// openEvent itself becomes the finish callback, and OpenComplete is added to that same
			// event as a listener, so touches are unblocked only when the fade ends.
			dialog.onFinished = openEvent;
			dialog.onFinished.AddListener (OpenComplete);
			dialog.RePlay (PlayDirection.Forward);
		}
	}
	
	protected virtual void OpenComplete ()
	{
		TouchInvalid.Off ();
	}

	public virtual void Close ()
	{
		if (!isOpen) return;
		isOpen = false;
		TouchInvalid.On ();
		
		if (dialog != null)
		{
			dialog.to = 0f;
			dialog.from = backAlpha;
			dialog.onFinished = closeEvent;
			dialog.onFinished.AddListener (CloseComplete);
			dialog.RePlay (PlayDirection.Forward);
		}
	}
	
	protected virtual void CloseComplete ()
	{
		TouchInvalid.Off ();
		
		Deactive ();
	}
	
}
