/*
 * Base for clickable buttons that drive an Animator through a list of state names.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class ButtonAnimatorBase : MonoBehaviour, IPointerClickHandler
{
	[SerializeField]
	protected Animator _animator;

	[SerializeField]
	protected string[] _stateName;

	public abstract void OnPointerClick(PointerEventData eventData);
}
