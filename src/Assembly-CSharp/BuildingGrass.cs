using UnityEngine;

public class BuildingGrass : MonoBehaviour
{
	[SerializeField]
	private GameObject selectEffect;

	public BuildingGrass()
	{
	}

	public void SetSelect(bool _select)
	{
		// Shows or hides the selection effect; does nothing when no effect object is assigned.
		if (this.selectEffect != null)
		{
			this.selectEffect.SetActive(_select);
		}
	}
}
