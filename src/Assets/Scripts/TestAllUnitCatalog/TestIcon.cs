/*
 * Shows one sprite and, when clicked, passes its stored index to the OnClick callback; nothing
 * happens if no callback is set.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TestIcon : MonoBehaviour, IPointerClickHandler
{
	[SerializeField]
	Image image;

	public Action<int> OnClick{ get; set; }

	public int Index
	{
		get;
		private set;
	}

	public void Initialize(int index, Sprite sprite)
	{
		this.Index = index;
		this.image.sprite = sprite;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if(this.OnClick == null) return;
		this.OnClick(this.Index);
	}
}
