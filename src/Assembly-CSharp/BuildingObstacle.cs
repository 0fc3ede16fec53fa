/*
 * Handles removing an obstacle once its sale completes: it hides the cb object and destroys the
 * notice. It then either plays a removal animation or spawns smoke, unregisters itself from bc,
 * clears the touched building and destroys its own object.
 */
using System;
using UnityEngine;

public class BuildingObstacle : BuildingBase
{
	[SerializeField]
	private Animator animator;

	public BuildingObstacle()
	{
	}

	public override void ResultFinishSaleBuilding(TblUserDtoMirror _tud)
	{
		if (this.cb != null)
		{
			this.cb.gameObject.SetActive(false);
		}
		UnityEngine.Object.DestroyObject(this.uiNotice);
		this.uiNotice = null;
		// With an animator the method ends after the trigger and skips the smoke, unregister and
		// destroy steps; the public Remove method performs those same steps.
		if (this.animator != null)
		{
			this.animator.SetTrigger("RemoveTrigger");
			return;
		}
		GameObject smoke = Resources.Load<GameObject>("Prefabs/City/CityEffectSmoke");
		smoke = UnityEngine.Object.Instantiate<GameObject>(smoke);
		smoke.transform.SetParent(base.transform.parent, false);
		smoke.transform.SetLocalPosition(base.transform.localPosition);
		this.buildingName.text = string.Empty;
		this.bc.SaleBuilding(this);
		this.bu.TouchBuilding(null);
		if (base.gameObject != null)
		{
			UnityEngine.Object.DestroyObject(base.gameObject);
		}
	}

	public void Remove()
	{
		GameObject smoke = Resources.Load<GameObject>("Prefabs/City/CityEffectSmoke");
		smoke = UnityEngine.Object.Instantiate<GameObject>(smoke);
		smoke.transform.SetParent(base.transform.parent, false);
		smoke.transform.SetLocalPosition(base.transform.localPosition);
		this.buildingName.text = string.Empty;
		this.bc.SaleBuilding(this);
		this.bu.TouchBuilding(null);
		if (base.gameObject != null)
		{
			UnityEngine.Object.DestroyObject(base.gameObject);
		}
	}
}
