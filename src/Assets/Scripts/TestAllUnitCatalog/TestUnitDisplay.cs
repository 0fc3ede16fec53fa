/*
 * Holds one monster Animator inside a scroll view and plays named animator states on it. Set
 * destroys the monster shown before, puts the new one under the scroll view at unit scale and the
 * origin, and makes it the scroll view's content.
 */
using JALNEDOR;
using UnityEngine;
using UnityEngine.UI;

public class TestUnitDisplay : MonoBehaviour
{
	[SerializeField]
	ScrollRect _monsterView;

	Animator _animator;
	public void Set(Animator animator)
	{
		if(this._animator != null) this._animator.gameObject.Destroy();

		this._animator = animator;
		this._animator.gameObject.SetActive(true);
		this._animator.transform.SetParent(this._monsterView.transform);
		this._animator.transform.localScale = Vector3.one;
		this._animator.transform.localPosition = Vector3.zero;

		this._monsterView.content = this._animator.transform as RectTransform;
	}

	/// <summary>
	/// Each play method uses the Animator stored by Set, so Set has to run before any of them.
	/// </summary>
	public void Idle()
	{
		this._animator.Play("Idle");
	}

	public void Walk()
	{
		this._animator.Play("Walk");
	}

	public void Run()
	{
		this._animator.Play("Run");
	}

	public void Fishing()
	{
		this._animator.Play("Fishing");
	}

	public void Attack()
	{
		this._animator.Play("Attack");
	}

	public void Skill()
	{
		this._animator.Play("Skill");
	}

	public void Damage()
	{
		this._animator.Play("Damage");
	}

	public void Win()
	{
		this._animator.Play("Win");
	}

	public void Destroy()
	{
		this._animator.Play("Destroy");
	}
}
