/*
 * Sets every listed target's active state to one flag when this object is enabled and to another
 * flag when it is clicked. Null targets and ones already in that state are skipped.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonActive : MonoBehaviour, IPointerClickHandler
{
	[SerializeField]
	bool onEnable = false;

	[SerializeField]
	bool onClick = false;

	[SerializeField]
	GameObject[] target;

	void OnEnable()
	{
		this.SetActive(this.onEnable);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		this.SetActive(this.onClick);
	}

	void SetActive(bool state)
	{
		for(int i = 0, iMax = this.target.Length; i < iMax; i++)
		{
			GameObject statusRow = this.target[i];
			if(statusRow == null) continue;
			if(statusRow.activeSelf == state) continue;

			statusRow.SetActive(state);
		}
	}
}
