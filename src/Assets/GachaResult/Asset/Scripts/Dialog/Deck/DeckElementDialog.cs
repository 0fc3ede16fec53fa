/*
 * Element filter for DeckDialog. It keeps the selected element ids 1 to 9 and shows an Off cover
 * over each unselected button, and over All unless all nine are selected. Closing it re-filters
 * the deck list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DeckElementDialog : DialogScale
{
	[SerializeField] GameObject[] buttonCover;

	[SerializeField] Button closeButton;
	public int elementNum { get { return 9; } }
	[SerializeField] DeckDialog dd;

	public List<int> sortElementId { get; private set; }

	public override void Initialize()
	{
		base.Initialize();
		sortElementId = new List<int>();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	public override void CreatePrefab()
	{
		base.CreatePrefab();
	}

	protected override void Reset()
	{
		base.Reset();
		// Index 0 is the All button's cover and indices 1 to 9 are the element buttons, so the
		// array has elementNum + 1 entries.
		buttonCover = new GameObject[this.elementNum + 1];
		buttonCover[0] = this.transform.FindDeep("Back/AllButton/Off").gameObject;
		for (int i = 1; i <= this.elementNum; i++) {
			buttonCover[i] = this.transform.FindDeep("Back/" + i + "Button/Off").gameObject;
		}
		closeButton = this.transform.FindDeep("Dialog/CloseButton").GetComponent<Button>();
	}

	/// <summary>
	/// Refuses to close with nothing selected, because Sort would then hide every unit. After
	/// closing, DeckDialog.Sort applies the selection.
	/// </summary>
	public override void Close()
	{
		if (sortElementId.Count <= 0) {
			return;
		}

		base.Close();

		dd.Sort();
	}

	/// <summary>
	/// Selects every element unless all are already selected, in which case it clears them. _init
	/// forces select-all.
	/// </summary>
	public void SetAll(bool _init = false)
	{
		if (sortElementId == null) {
			OnEnable();
		}

		if (sortElementId.Count < elementNum || _init) {
			sortElementId.Clear();
			for (int i = 1; i <= elementNum; i++) {
				sortElementId.Add(i);
				buttonCover[i].SetActive(false);
			}
		} else {
			sortElementId.Clear();
			for (int i = 1; i <= elementNum; i++) {
				buttonCover[i].SetActive(true);
			}
		}
		closeButton.interactable = (sortElementId.Count > 0);

		buttonCover[0].SetActive(sortElementId.Count != elementNum);
	}
	public void ClickButton(int _idx)
	{
		if (0 <= sortElementId.IndexOf(_idx)) {
			sortElementId.Remove(_idx);
		} else {
			sortElementId.Add(_idx);

		}
		for (int i = 1; i <= elementNum; i++) {
			buttonCover[i].SetActive(sortElementId.IndexOf(i) < 0);
		}
		buttonCover[0].SetActive(sortElementId.Count != elementNum);
		closeButton.interactable = (sortElementId.Count > 0);
	}
}
