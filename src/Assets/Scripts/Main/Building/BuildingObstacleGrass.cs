/*
 * Surrounds an obstacle with five grass sprites at fixed offsets, picking the prefab family from
 * the master type. Spawning happens once while buildingList is empty. When the stored state is 3,
 * a sale timer counts down in Update until FinishConstructionFlag destroys it. Finishing a sale
 * destroys all spawned grass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingObstacleGrass : BuildingBase {

	private List<BuildingGrass> buildingList = new List<BuildingGrass>();
	/// <summary>
	/// Offsets from this object's local position: left, right, above, centre, below.
	/// </summary>
	private Vector3[] pos = {
		new Vector3(-190f, 0f),
		new Vector3(190f, 0f),
		new Vector3(0f, 100f),
		new Vector3(0f, 0f),
		new Vector3(0f, -100f)
	};

	public override void LoadBuilding() {
		if(Tbl.buildingState == 3) {
			LoadSale();
		}

		if(buildingList != null && buildingList.Count > 0) {
			return;
		}

		BuildingCollider[] bc = transform.GetComponentsInChildren<BuildingCollider>(true);
		foreach(BuildingCollider b in bc) {
			b.ResetCollision();
		}

		// Family is the type minus 25, so type 26 loads BuildingGrass_1_ followed by a random
		// variant 1 to 3.
		int grassNum = mst.type - 25;		
		for(int i = 0, length = pos.Length; i < length; i++) {
			GameObject grass = null;
			grass = Instantiate (Resources.Load<GameObject>("Prefabs/Building/BuildingGrass_" + grassNum + "_" + UnityEngine.Random.Range(1, 4), string.Empty));
			grass.transform.SetParent(transform.parent);
			// The grass is parented to this object's parent, so the offset is added to this
			// object's own local position.
			grass.transform.SetLocalPosition(pos[i] + transform.localPosition);
			grass.transform.SetLocalScale(1f);
			grass.SetActive(true);
			this.buildingList.Add(grass.GetComponent<BuildingGrass>());
		}
	}

	protected override void LoadSale() {
		GameObject obj = Instantiate(timer);
		this.bt = obj.GetComponent<BuildingTimer>();
		bt.transform.SetParent(timerArea.transform, false);
		bt.target = timerPosition.transform;
		bt.cc = this.cc;
		this.buildTime = Tbl.startDatetime.AddSeconds(this.mst.saleTime);
		this.buildTimeAll = mst.saleTime;

		this.isConstruction = true;		
	}
	
	protected override void Update () {
		if(this.isConstruction && uiNotice == null) {
			DateTime now = Service.ServerTime;
			if(this.buildTime <= now) {
				FinishConstructionFlag();
				this.bu.DeleteSkipButton(this);
			} else {
				TimeSpan ts = this.buildTime - now;
				this.bt.SetTime((float)ts.TotalSeconds, buildTimeAll);
			}
		}
	}

	public override void FinishConstruction() {
		FinishConstructionFlag();
	}

	public override void FinishConstructionFlag() {
		if(this.bt.gameObject != null) {
			GameObject.DestroyObject(bt.gameObject);
		}
		base.FinishConstructionFlag();
	}
	
	public override void ResultFinishSaleBuilding(TblUserDtoMirror _tud) {
		// Walks backward so RemoveAt never shifts an unvisited index.
		for(int i = this.buildingList.Count - 1; i >= 0; i--) {
			if(this.buildingList[i] != null) {
				GameObject.DestroyObject(this.buildingList[i].gameObject);
			}
			this.buildingList.RemoveAt(i);
		}

		base.ResultFinishSaleBuilding(_tud);
	}
	
	public override void SetSelect(bool _select) {
		for(int i = 0, length = buildingList.Count; i < length; i++) {
			buildingList[i].SetSelect(_select);
		}
	}
}
