/*
 * Each click plays the next state from its start and then wraps to the first, so three states play
 * 0, 1, 2, 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonAnimatorOrder : ButtonAnimatorBase
{
	protected int _order = 0;

	public override void OnPointerClick(PointerEventData eventData)
	{
		if(this._animator == null) return;
		if(this._stateName == null || this._stateName.Length == 0) return;

		this._animator.Play(this._stateName[this._order], 0, 0);

		this._order++;

		if(this._stateName.Length <= this._order) this._order = 0;
	}
}
