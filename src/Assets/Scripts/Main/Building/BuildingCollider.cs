/*
 * Tracks how many objects on the "Grass" layer a building overlaps while it is being moved, and
 * tints an optional tile image red during overlap and white otherwise. SetMove passes this
 * collider to the BuildingBase and turns off kinematic mode; ResetCollision clears the state and
 * stops counting.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingCollider : MonoBehaviour {
	/// <summary>
	/// Counts open Grass contacts: two entries then one exit leaves 1, so inCollision stays true
	/// and the tile stays red until it reaches 0.
	/// </summary>
	public int collisionCounter = 0;

	public bool inCollision = false;

	public BuildingBase bb;

	public bool isMoving = true;

	[SerializeField]
	private Image _tile;

	private Rigidbody rigidbody;
	private Rigidbody Rigidbody {
		get {
			if(rigidbody == null) {
				rigidbody = GetComponent<Rigidbody>();
			}
			return rigidbody;
		}
	}

	void OnEnable() {
		SetKinematic(true);
		collisionCounter = 0;
		if(_tile != null) {
			_tile.color = Color.white;
		}
		inCollision = false;
	}

	void OnCollisionEnter(Collision col){
		if(isMoving && col.gameObject.layer == LayerMask.NameToLayer("Grass")) {
			collisionCounter++;
			if(_tile != null) {
				_tile.color = Color.red;
			}
			inCollision = true;
		}
	}
	
	void OnCollisionExit(Collision col){
		// Exits after ResetCollision are ignored because isMoving is false, which is why
		// ResetCollision zeroes the counter itself.
		if(isMoving && col.gameObject.layer == LayerMask.NameToLayer("Grass")) {
			collisionCounter--;
			if(collisionCounter == 0) {
				if(_tile != null) {				
					_tile.color = Color.white;
				}
				inCollision = false;
			}
		}
	}

	public void TouchCollider() {
		if(bb != null) {
			bb.TouchBuilding();
		}
	}

	public void SetMove() {
		// Buildings whose bb.mst has type 9 or category 1 are never switched into moving mode.
		if(bb != null && bb.mst.type != 9 && bb.mst.category != 1) {
			isMoving = true;
			bb.SetMove(this);
			SetKinematic(false);
		}
	}

	public void ResetCollision() {
		collisionCounter = 0;
		if(_tile != null) {
			_tile.color = Color.white;
		}
		SetKinematic(true);
		inCollision = false;
		isMoving = false;
	}

	public void SetKinematic(bool isKinematic) {
		if(Rigidbody != null) {
			Rigidbody.isKinematic = isKinematic;
		}
	}
}
