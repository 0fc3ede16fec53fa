/*
 * Closes the parent dialog when this object is clicked, except during a tutorial. The first click
 * looks for a DialogScale, then a DialogPosition, then a DialogSimple on the parent and caches the
 * first one found. Later clicks close the cached dialog.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DialogCloser : MonoBehaviour
,
IPointerClickHandler
{
	DialogScale dsc;
	DialogPosition dp;
	DialogSimple dsi;

	void IPointerClickHandler.OnPointerClick (PointerEventData eventData)
	{
		if (TutorialManagerBase.isTutorial)
		{
			return;
		} else if (dsc == null && dp == null && dsi == null) {
			dsc = this.transform.parent.GetComponent<DialogScale> ();
			if (dsc != null)
			{
				dsc.Close ();
				return;
			} else {
				dp = this.transform.parent.GetComponent<DialogPosition> ();
				if (dp != null)
				{
					dp.Close ();
					return;
				} else {
					dsi = this.transform.parent.GetComponent<DialogSimple> ();
					if (dsi != null)
					{
						dsi.Close ();
						return;
					}
				}
			}
		} else {
			if (dsc != null)
			{
				dsc.Close ();
			} else if (dp != null) {
				dp.Close ();
			} else if (dsi != null) {
				dsi.Close ();
			}
		}
	}
}
