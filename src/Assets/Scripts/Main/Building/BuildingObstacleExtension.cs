/*
 * Fills an expansion area with randomly scattered grass and a fixed pair of buildings, chosen by
 * master type 31 to 34. LoadBuilding picks the two quadrilaterals, placement table and grass count
 * for the type. It draws random points in their bounding box until one falls inside either quad,
 * then instantiates prefabs under this object's parent. Every spawned object's BuildingGrass
 * component is kept in buildingList. SetSelect forwards selection to that list and
 * ResultFinishSaleBuilding destroys it. When the stored state is 3, a sale timer is created and
 * Update counts it down against server time until FinishConstructionFlag removes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingObstacleExtension : BuildingBase {

	/// <summary>
	/// Grass count for types 31 and 32.
	/// </summary>
	private int grassNum1 {
		get {
			return 130;
		}
	}

	/// <summary>
	/// Grass count for types 33 and 34.
	/// </summary>
	private int grassNum2 {
		get {
			return 200;
		}
	}

	/// <summary>
	/// One fixed spawn: a master building id and a local position in this object's parent space.
	/// </summary>
	public class InitializePlacement {
		public int buildingId;
		public float posX;
		public float posY;

		public InitializePlacement(int _buildingId, float _posX, float _posY) {
			this.buildingId = _buildingId;
			this.posX = _posX;
			this.posY = _posY;
		}
	}

	// 増改築1
	private Vector3[] vertexLv1_1 = {
		new Vector3(0f, -1677f, 0f),
		new Vector3(-2335f, -304f, 0f),
		new Vector3(-1818f, 0f, 0f),
		new Vector3(517f, -1379f, 0f)
	};
	/// <summary>
	/// Mirror image in x of vertexLv1_1, sharing the vertex (0, -1677); grass may land in either
	/// quad.
	/// </summary>
	private Vector3[] vertexLv1_2 = {
		new Vector3(0f, -1677f, 0f),
		new Vector3(-517f, -1379f, 0f),
		new Vector3(1818f, 0f, 0f),
		new Vector3(2335f, -304f, 0f)
	};
	/// <summary>
	/// Type 31 places two id-102 buildings symmetrically at x = -1040 and 1040.
	/// </summary>
	private InitializePlacement[] initializePlacementLv1 = {
		new InitializePlacement(102, -1040f, -536f),
		new InitializePlacement(102, 1040f, -536f)
	};

	// 増改築2
	private Vector3[] vertexLv2_1 = {
		new Vector3(0f, 1685f, 0f),
		new Vector3(2856f, 0f, 0f),
		new Vector3(2336f, -303f, 0f),
		new Vector3(-519f, 1378f, 0f)
	};
	private Vector3[] vertexLv2_2 = {
		new Vector3(0f, 1685f, 0f),
		new Vector3(519f, 1378f, 0f),
		new Vector3(-2336f, -303f, 0f),
		new Vector3(-2856f, 0f, 0f)
	};
	private InitializePlacement[] initializePlacementLv2 = {
		new InitializePlacement(101, 910f, 612f),
		new InitializePlacement(101, -1040f, 535f)
	};

	// 増改築3
	private Vector3[] vertexLv3_1 = {
		new Vector3(0f, -2297f, 0f),
		new Vector3(-3369f, -305f, 0f),
		new Vector3(-2856f, 0f, 0f),
		new Vector3(518f, -1994f, 0f)
	};
	private Vector3[] vertexLv3_2 = {
		new Vector3(0f, -2297f, 0f),
		new Vector3(-518f, -1994f, 0f),
		new Vector3(2856f, 0f, 0f),
		new Vector3(3369f, -305f, 0f)
	};
	private InitializePlacement[] initializePlacementLv3 = {
		new InitializePlacement(102, -1560f, -842f),
		new InitializePlacement(102, 1430f, -918f)
	};

	// 増改築4
	private Vector3[] vertexLv4_1 = {
		new Vector3(0f, 2307f, 0f),
		new Vector3(529f, 2000f, 0f),
		new Vector3(-3375f, -301f, 0f),
		new Vector3(-3886f, 0f, 0f)
	};
	private Vector3[] vertexLv4_2 = {
		new Vector3(0f, 2307f, 0f), 
		new Vector3(3886f, 0f, 0f), 
		new Vector3(3375f, -301f, 0f), 
		new Vector3(-529f, 2000f, 0f)
	};
	private InitializePlacement[] initializePlacementLv4 = {
		new InitializePlacement(101, 1170f, 1071f),
		new InitializePlacement(101, -1300f, 994f)
	};

	/// <summary>
	/// A non-empty list marks the decorations as already spawned, so a repeated LoadBuilding does
	/// not spawn them twice.
	/// </summary>
	private List<BuildingGrass> buildingList = new List<BuildingGrass>();

	public override void LoadBuilding() {
		// Runs before the early return, so the sale timer is set up even when decorations already
		// exist.
		if(Tbl.buildingState == 3) {
			LoadSale();
		}

		if(buildingList != null && buildingList.Count > 0) {
			return;
		}

		// The true argument includes inactive children, so their collision is reset too.
		BuildingCollider[] bc = transform.GetComponentsInChildren<BuildingCollider>(true);
		foreach(BuildingCollider b in bc) {
			b.ResetCollision();
		}

		int grassNum = 0;
		InitializePlacement[] ip = null;
		Vector3[] vertex1 = null;
		Vector3[] vertex2 = null;

		switch(mst.type) {
		case 31:
			ip = initializePlacementLv1;
			vertex1 = vertexLv1_1;
			vertex2 = vertexLv1_2;
			grassNum = grassNum1;
			break;
		case 32:
			ip = initializePlacementLv2;
			vertex1 = vertexLv2_1;
			vertex2 = vertexLv2_2;
			grassNum = grassNum1;
			break;
		case 33:
			ip = initializePlacementLv3;
			vertex1 = vertexLv3_1;
			vertex2 = vertexLv3_2;
			grassNum = grassNum2;
			break;
		case 34:
			ip = initializePlacementLv4;
			vertex1 = vertexLv4_1;
			vertex2 = vertexLv4_2;
			grassNum = grassNum2;
			break;
		}

		// Types other than 31 to 34 leave ip null and end here, after only the collider reset.
		if(ip == null) {
			return;
		}

		List<Vector3> vertices = new List<Vector3>();
		vertices.AddRange(vertex1);
		vertices.AddRange(vertex2);

		// Nullable so that the first vertex seeds each bound; for type 31 the box is x from -2335
		// to 2335 and y from -1677 to 0.
		float? minX = null;
		float? maxX = null;
		float? minY = null;
		float? maxY = null;
		foreach(Vector3 v in vertices) {
			if(minX == null || minX > v.x) {
				minX = v.x;
			}
			if(maxX == null || maxX < v.x) {
				maxX = v.x;
			}
			if(minY == null || minY > v.y) {
				minY = v.y;
			}
			if(maxY == null || maxY < v.y) {
				maxY = v.y;
			}
		}
				
		for(int i = 0; i < grassNum; i++) {
			Vector3 pos = Vector3.zero;
			// Rejection sampling: uniform points in the box are redrawn until one lies inside
			// either quad, giving an even spread over their union.
			while(true) {
				pos = new Vector3(UnityEngine.Random.Range(minX.Value, maxX.Value), UnityEngine.Random.Range(minY.Value, maxY.Value), 0f);
				if(HittestPointPolygon(vertex1[0], vertex1[1], vertex1[2], vertex1[3], pos) || HittestPointPolygon(vertex2[0], vertex2[1], vertex2[2], vertex2[3], pos)) {
					break;
				}
			}

			// Types 31 and 32 use prefab family 1, types 33 and 34 family 2; the integer
			// Random.Range(1, 4) picks variant 1, 2 or 3.
			int grassType = 1;
			if(mst.type == 33 || mst.type == 34) {
				grassType = 2;
			}

			GameObject grass = null;
			grass = Instantiate (Resources.Load<GameObject>("Prefabs/Building/BuildingGrass_" + grassType + "_" + UnityEngine.Random.Range(1, 4), string.Empty));
			grass.transform.SetParent(transform.parent);
			// The sample is used as a local position in the parent's space directly, not offset by
			// this object's position.
			grass.transform.SetLocalPosition(pos.x, pos.y, 0f);
			grass.transform.SetLocalScale(1f);
			grass.SetActive(true);
			this.buildingList.Add(grass.GetComponent<BuildingGrass>());
		}

		// Only the first spawned building of type 29 or 30 is mirrored by a negative x scale.
		bool isFlipObject = false;
		for(int i = 0, length = ip.Length; i < length; i++) {
			MstBuildingDto b = null;
			GameObject building = null;
			// At type 33 the id-102 buildings are skipped if an ExtensionLv1 building exists, and
			// at type 34 the id-101 ones if an ExtensionLv2 exists.
			if(ip[i].buildingId == 102 && mst.type == 33 && CityDataManager.ExistsTblBuildingFromType(BuildingType.ExtensionLv1)) {
				continue;
			} else if(ip[i].buildingId == 101 && mst.type == 34 && CityDataManager.ExistsTblBuildingFromType(BuildingType.ExtensionLv2)) {
				continue;
			}

			b = CityDataManager.LoadMstBuildingFromId(ip[i].buildingId);
			// The prefab is chosen by the master type of the placement's building id, not by the
			// id itself.
			building = Instantiate (Resources.Load<GameObject>("Prefabs/Building/Building_" + b.type, string.Empty));
			building.transform.SetParent(transform.parent);
			building.transform.SetLocalPosition(ip[i].posX, ip[i].posY, 0f);
			building.transform.SetLocalScale(1f);

			if(!isFlipObject && (b.type == 29 || b.type == 30)) {
				isFlipObject = true;
				building.transform.SetLocalScaleX(-1f);
			}

			building.SetActive(true);
			this.buildingList.Add(building.GetComponent<BuildingGrass>());
		}

	}

	/// <summary>
	/// Point-in-quad test: each edge is crossed with the vector from its end vertex to P, which
	/// gives the same value as from its start vertex. P is inside when all four 2D cross products
	/// share one sign. This works for a convex quad in either winding, and a point on an edge
	/// (product 0) counts as outside.
	/// </summary>
	bool HittestPointPolygon(Vector3 A, Vector3 B, Vector3 C, Vector3 D, Vector3 P) {
		Vector3 AB = B - A;
		Vector3 PB = P - B;
		Vector3 BC = C - B;
		Vector3 PC = P - C;
		Vector3 CD = D - C;
		Vector3 PD = P - D;
		Vector3 DA = A - D;
		Vector3 PA = P - A;

		double crossProduct_1 = AB.x * PB.y - AB.y * PB.x;
		double crossProduct_2 = BC.x * PC.y - BC.y * PC.x;
		double crossProduct_3 = CD.x * PD.y - CD.y * PD.x;
		double crossProduct_4 = DA.x * PA.y - DA.y * PA.x;

		if((crossProduct_1 > 0 && crossProduct_2 > 0 && crossProduct_3 > 0 && crossProduct_4 > 0) 
			|| (crossProduct_1 < 0 && crossProduct_2 < 0 && crossProduct_3 < 0 && crossProduct_4 < 0)) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// The timer UI is parented under timerArea keeping its local layout, and tracks timerPosition;
	/// the end time is the stored start plus saleTime seconds.
	/// </summary>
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
		// Paused while a notice is shown; when due it finishes and removes the skip button,
		// otherwise it shows remaining against total seconds.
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
		// The timer object is destroyed before the base class finishes the flag.
		if(this.bt.gameObject != null) {
			GameObject.DestroyObject(bt.gameObject);
		}
		base.FinishConstructionFlag();
	}
	
	public override void ResultFinishSaleBuilding(TblUserDtoMirror _tud) {
		// Walks backward so RemoveAt never shifts an index still to be visited; null entries are
		// removed without a destroy.
		for(int i = this.buildingList.Count - 1; i >= 0; i--) {
			if(this.buildingList[i] != null) {
				GameObject.DestroyObject(this.buildingList[i].gameObject);
			}
			this.buildingList.RemoveAt(i);
		}

		base.ResultFinishSaleBuilding(_tud);
	}

	/// <summary>
	/// Respawns only the fixed id-101 and id-102 buildings for the current type, without grass or
	/// the ExtensionLv1 and ExtensionLv2 checks, then sorts bc by y. Here bc is a member, not
	/// LoadBuilding's local array.
	/// </summary>
	public override void ChangeObject() {
		InitializePlacement[] ip = null;
		switch(mst.type) {
		case 31:
			ip = initializePlacementLv1;
			break;
		case 32:
			ip = initializePlacementLv2;
			break;
		case 33:
			ip = initializePlacementLv3;
			break;
		case 34:
			ip = initializePlacementLv4;
			break;
		}

		if(ip == null) {
			return;
		}

		bool isFlipObject = false;
		for(int i = 0, length = ip.Length; i < length; i++) {
			MstBuildingDto b = null;
			GameObject building = null;
			if(ip[i].buildingId != 102 && ip[i].buildingId != 101) {
				continue;
			}

			b = CityDataManager.LoadMstBuildingFromId(ip[i].buildingId);
			building = Instantiate (Resources.Load<GameObject>("Prefabs/Building/Building_" + b.type, string.Empty));
			building.transform.SetParent(transform.parent);
			building.transform.SetLocalPosition(ip[i].posX, ip[i].posY, 0f);
			building.transform.SetLocalScale(1f);

			if(!isFlipObject && (b.type == 29 || b.type == 30)) {
				isFlipObject = true;
				building.transform.SetLocalScaleX(-1f);
			}

			building.SetActive(true);
			this.buildingList.Add(building.GetComponent<BuildingGrass>());
		}

		bc.SortByPositionY();
	}

	public override void SetSelect(bool _select) {
		// Selection goes to the base and to every spawned grass and building.
		base.SetSelect(_select);

		for(int i = 0, length = buildingList.Count; i < length; i++) {
			buildingList[i].SetSelect(_select);
		}
	}
}
