/*
 * Lets an AI vehicle or plane slow down for others near its path. Start puts a solid unit sphere
 * with a kinematic Rigidbody on layer 14, and adds a trigger sphere of radius brakingDistance on a
 * sibling object under the same parent. Trigger events fill lists of other helpers whose trigger
 * spheres this one meets, plus zone objects on layer 15. HandleCollision walks that list and uses
 * distance and forward-cone checks to lower the ref targetSpeed, reporting whether any obstacle
 * counted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class VehicleCollisionAvoidanceHelper : MonoBehaviour {

	private const int VEHICLE_COLLISION_AVOIDANCE_LAYER = 14;
	private const int VEHICLE_COLLISION_AVOIDANCE_ZONE_LAYER = 15;
	private const float SPEED_UP = 0.3f;
	private const float HALF_CONE_ANGLE = 25.0f;
	private const float MIN_SPEED = 0.05f;

	public VehicleCollisionAvoidance.AIType aiType = VehicleCollisionAvoidance.AIType.Vehicle;

	[HideInInspector]
	public Transform parentTransform;
	[HideInInspector]
	public AIVehicle aiVehicle;
	[HideInInspector]
	public float brakingDistance;
	[HideInInspector]
	public float stopDistance;
	[HideInInspector]
	public Plane parentPlane;

	private SphereCollider sphereCollider;
	/// <summary>
	/// triggerHelperList and triggerCollisionList stay parallel: index i in both refers to the same
	/// helper, so every add and remove touches both.
	/// </summary>
	private List<VehicleCollisionAvoidanceHelper> triggerHelperList;
	private List<GameObject> triggerCollisionList;
	private List<GameObject> zoneList;

	private SphereCollider sphereTrigger;

	private void Start () {
		gameObject.layer = VEHICLE_COLLISION_AVOIDANCE_LAYER;
		sphereCollider = gameObject.AddComponent<SphereCollider>();
		sphereCollider.radius = 1.0f;

		triggerCollisionList = new List<GameObject>();
		triggerHelperList = new List<VehicleCollisionAvoidanceHelper>();
		zoneList = new List<GameObject>();

		GameObject newTriggerObj = new GameObject("Trigger ("+gameObject.name+")");
		newTriggerObj.layer = VEHICLE_COLLISION_AVOIDANCE_LAYER;
		// The trigger sits beside the helper under the same parent, not beneath it, so it is not
		// part of this object's Rigidbody.
		newTriggerObj.transform.SetParent(transform.parent);
		newTriggerObj.transform.localPosition = Vector3.zero;
		newTriggerObj.transform.localRotation = Quaternion.identity;
		newTriggerObj.transform.localScale = Vector3.one;

		sphereTrigger = newTriggerObj.AddComponent<SphereCollider>();
		sphereTrigger.center = transform.InverseTransformPoint(transform.parent.position);
		// brakingDistance is read here, so it must be set before Start runs; AddHelper sets it
		// right after AddComponent.
		sphereTrigger.radius = brakingDistance;
		sphereTrigger.isTrigger = true;

		Rigidbody rb = gameObject.AddComponent<Rigidbody>();
		rb.isKinematic = true;


		StartCoroutine (FixThings());
	}


	/// <summary>
	/// Shifts the helper one unit along its parent's local z for one frame, then returns it to the
	/// origin on the next.
	/// </summary>
	IEnumerator FixThings(){
		yield return 0;
		transform.localPosition = new Vector3 (0, 0, 1);
		yield return 0;
		transform.localPosition = Vector3.zero;
	}

	private void OnTriggerEnter (Collider other) {

		// Attraction zone
		if (other.gameObject.layer == VEHICLE_COLLISION_AVOIDANCE_ZONE_LAYER) {
			if (!zoneList.Contains (other.gameObject)) {
				zoneList.Add (other.gameObject);
			}
			return;
		}// The thing is not on the right layer
		else if (other.gameObject.layer != VEHICLE_COLLISION_AVOIDANCE_LAYER) {
			return;
		}

		// The thing doesn't have a parent
		if(other.transform.parent == null){
			return;
		}

		Transform rootOther = other.transform.parent;
		// Looks for a helper among the children of the collider's parent. Trigger spheres from
		// Start sit beside their helper, so this finds the helper of the vehicle that owns the
		// trigger.
		VehicleCollisionAvoidanceHelper helper = rootOther.GetComponentInChildren<VehicleCollisionAvoidanceHelper>();
		if (helper == null) {
			return;
		} else if (helper.gameObject == gameObject) {
			return;
		} else if (triggerCollisionList.Contains (helper.gameObject)) {
			return;
		}

		triggerCollisionList.Add (helper.gameObject);
		triggerHelperList.Add (helper);
	}

	private void OnTriggerExit (Collider other) {
		if(other.transform.parent != null){
			Transform rootOther = other.transform.parent;
			VehicleCollisionAvoidanceHelper helper = rootOther.GetComponentInChildren<VehicleCollisionAvoidanceHelper>();

			// Both lists are trimmed at the same index to keep them parallel; zone objects are
			// removed separately by identity.
			if (helper != null && triggerCollisionList.Contains (helper.gameObject)) {
				int i = triggerCollisionList.IndexOf (helper.gameObject);
				triggerCollisionList.RemoveAt (i);
				triggerHelperList.RemoveAt (i);
			}
		}


		if (zoneList.Contains(other.gameObject)) {
			zoneList.Remove (other.gameObject);
		}

	}

	public bool HandleCollision (bool reverse, ref float targetSpeed) {

		// Avoidance is off when this AI's own vehicle is the active, driven vehicle, and also when
		// there is no AIVehicle.
		bool ignoreIfCB = aiVehicle != null && aiVehicle.m_xVehicle != null && Vehicle.m_xActiveVehicle != null && Vehicle.m_xActiveVehicle == aiVehicle.m_xVehicle && aiVehicle.m_xVehicle.m_bActive;

		// if no ai, return
		if (aiVehicle == null || ignoreIfCB) {
			return false;
		}

		Vector3 a = parentTransform.position;

		// The forward direction and the cone apex 2 units ahead are computed once, on the first
		// helper that needs them. reverse flips them so a reversing AI looks behind.
		bool first = true;
		Vector3 aForward = Vector3.zero;
		Vector3 aForwardTargetCalc = Vector3.zero;

		bool canBeSeen = false;

		for (int index = 0; index < triggerHelperList.Count; index++)
		{
			VehicleCollisionAvoidanceHelper helper = triggerHelperList[index];

			// Destroyed helpers are dropped from both lists, and index steps back so the shifted
			// next entry is not skipped.
			if (helper == null || helper.parentTransform == null) {
				triggerHelperList.RemoveAt (index);
				triggerCollisionList.RemoveAt (index);
				index--;
				continue;
			}

			// If same zone proceed, else ignore
			if (!helper.InSameZone (zoneList)) {
				continue;
			}

			Vehicle helperVehicle = helper.aiVehicle != null ? helper.aiVehicle.m_xVehicle : null;
			// True for the active driven vehicle, or for a non-AI vehicle with no AI company that
			// is not Working or Parked and is outside any action area.
			bool playerOrIdle = helperVehicle != null && (
				(Vehicle.m_xActiveVehicle != null && Vehicle.m_xActiveVehicle == helperVehicle  && helperVehicle.m_bActive) || (
					!helperVehicle.m_bAI && helperVehicle.m_xGameVehicle.m_xAICompany == null && 
										  helperVehicle.m_xGameVehicle.m_eStatus != EVehicleStatus.Working &&
					                      helperVehicle.m_xGameVehicle.m_eStatus != EVehicleStatus.Parked &&
					                      helperVehicle.m_xActionArea == null
				)
			);

			// Ignores the vehicle being followed by this AI
			if(helperVehicle != null && helperVehicle.transform == aiVehicle.m_xGameAIVehicle.m_xFollow){
				continue;
			}

			// AI helpers whose AI is done and valid are ignored unless their plane is driving to
			// take off, ready to take off or taking off.
			if (!playerOrIdle && helper.aiVehicle != null && helper.aiVehicle.m_xGameAIVehicle.m_bDone && helper.aiVehicle.m_xGameAIVehicle.m_bValid) {
				bool proceed = false;
				if(helper.parentPlane != null && helper.parentPlane.currentFlight != null){
					TFlight helperFlight = helper.parentPlane.currentFlight;

					if((helperFlight.m_ePlaneState == EPlaneState.Driving && helperFlight.m_eTarget == EPlaneTarget.TakeOff)
					   || helperFlight.m_ePlaneState == EPlaneState.ReadyToTakeOff
					   || helperFlight.m_ePlaneState == EPlaneState.TakingOff
					   ){
						proceed = true;
					}

				}
				if(!proceed){
					continue;
				}
			}

			bool helperReverse = (helper.aiVehicle != null && helper.aiVehicle.m_xGameAIVehicle.m_bReverse);

			// Plane to plane: this plane yields to one that cannot brake. If both can brake, it
			// yields when the other is in its cone while it is outside the other's cone, or when
			// each is in the other's cone and this target speed is not above the other's.
			if (aiType == VehicleCollisionAvoidance.AIType.Plane && helper.aiType == VehicleCollisionAvoidance.AIType.Plane)
			{
				Vector3 b = helper.parentTransform.position;

				bool collisionHandle = false;

				bool thisCanBrake = aiVehicle.m_xGameAIVehicle.CanBrake;
				bool otherCanBrake = helper.aiVehicle != null && helper.aiVehicle.m_xGameAIVehicle.CanBrake;

				if (thisCanBrake && !otherCanBrake) {
					collisionHandle = true;
				}else if(thisCanBrake && otherCanBrake){
					if (first)
					{
						aForward = parentTransform.forward * (reverse ? -1.0f : 1.0f);
						aForwardTargetCalc = a + aForward * 2.0f;
						first = false;
					}

					bool inFrontOfA = IsInFront(a, aForward, aForwardTargetCalc, b);
					bool inFrontOfBReverseFlag = IsInFront(b, helper.parentTransform.forward, a, helperReverse);
					if (inFrontOfA && inFrontOfBReverseFlag)
					{
						if (helper.aiVehicle == null || targetSpeed <= helper.aiVehicle.m_xGameAIVehicle.TargetSpeed) {
							collisionHandle = true;
						}
					}
					else if (inFrontOfA && !inFrontOfBReverseFlag)
					{
						collisionHandle = true;
					}
				}

				if (collisionHandle) {
					float distance = Vector3.Distance (a, b);
					canBeSeen = true;

					float speed;
					if (distance < stopDistance) {
						speed = 0.0f;
					} else {
						// With brakingDistance 50 and stopDistance 15, a distance of 30 gives 0.6.
						// Under 15 the speed is 0, which the clamp raises to MIN_SPEED 0.05.
						// targetSpeed is only ever lowered.
						speed = distance / brakingDistance;
					}

					speed = Mathf.Clamp (speed, MIN_SPEED, 1.0f);

					if (targetSpeed > speed) {
						targetSpeed = speed;
					}
				}
			}
			else if (aiType == VehicleCollisionAvoidance.AIType.Plane && helper.aiType == VehicleCollisionAvoidance.AIType.Vehicle)
			{
				// Plane to vehicle: only a plane that can brake yields, and a vehicle that is this
				// plane's attached carrier is passed over.
				bool thisCanBrake = aiVehicle.m_xGameAIVehicle.CanBrake;
				bool canCollideWithThis = false;

				// Ignore the vehicle this plane is attached to
				if(parentPlane != null && parentPlane.m_xAttachedCarrier != null && helperVehicle != null && parentPlane.m_xAttachedCarrier.gameObject == helperVehicle.gameObject){
					canCollideWithThis = true;
				}

				if (thisCanBrake && !canCollideWithThis) {
					if (first)
					{
						aForward = parentTransform.forward * (reverse ? -1.0f : 1.0f);
						aForwardTargetCalc = a + aForward * 2.0f;
						first = false;
					}

					Vector3 b = helper.parentTransform.position;

					if (IsInFront (a, aForward, aForwardTargetCalc, b)) {
						float distance = Vector3.Distance (a, b);
						canBeSeen = true;

						float speed;
						if (distance < stopDistance) {
							speed = 0.0f;
						} else {
							speed = distance / brakingDistance;
						}

						// Player or idle vehicles drop the floor to 0, so the plane can halt fully
						// inside stopDistance.
						speed = Mathf.Clamp (speed, playerOrIdle ? 0.0f : MIN_SPEED, 1.0f);

						if (targetSpeed > speed) {
							targetSpeed = speed;
						}
					}
				}
			}
			else if (aiType == VehicleCollisionAvoidance.AIType.Vehicle && helper.aiType == VehicleCollisionAvoidance.AIType.Plane)
			{
				// Vehicle to plane: the vehicle yields only to planes that cannot brake, using the
				// plane's own stop and braking distances.
				bool otherCanBrake = helper.aiVehicle != null && helper.aiVehicle.m_xGameAIVehicle.CanBrake;

				if (!otherCanBrake) {
					if (first)
					{
						aForward = parentTransform.forward * (reverse ? -1.0f : 1.0f);
						aForwardTargetCalc = a + aForward * 2.0f;
						first = false;
					}

					Vector3 b = helper.parentTransform.position;

					if (IsInFront (a, aForward, aForwardTargetCalc, b)) {
						float distance = Vector3.Distance (a, b);
						canBeSeen = true;

						float speed;
						if (distance < helper.stopDistance) {
							speed = 0.0f;
						} else {
							speed = distance / helper.brakingDistance;
						}

						speed = Mathf.Clamp (speed, MIN_SPEED, 1.0f);

						if (targetSpeed > speed) {
							targetSpeed = speed;
						}
					}
				}
			}
			else if (aiType == VehicleCollisionAvoidance.AIType.Vehicle && helper.aiType == VehicleCollisionAvoidance.AIType.Vehicle)
			{
				Vector3 b = helper.parentTransform.position;
				float distance = Vector3.Distance (a, b);
				if (distance <= brakingDistance)
				{
					bool collisionHandle = false;
					float specialSpeed = MIN_SPEED;
					
					if(!playerOrIdle){
						if(helper.aiVehicle == null || helper.aiVehicle.m_xGameAIVehicle.CanBrake){
							if (first)
							{
								aForward = parentTransform.forward * (reverse ? -1.0f : 1.0f);
								aForwardTargetCalc = a + aForward * 2.0f;
								first = false;
							}

							bool inFrontOfA = IsInFront(a, aForward, aForwardTargetCalc, b);
							bool inFrontOfBReverseFlag = IsInFront(b, helper.parentTransform.forward, a, helperReverse);
							
							if (inFrontOfA && inFrontOfBReverseFlag)
							{
								if (helper.aiVehicle == null || targetSpeed <= helper.aiVehicle.m_xGameAIVehicle.TargetSpeed) {
									collisionHandle = true;
									// When each vehicle is in the other's cone the floor is 0.5,
									// so the yielding vehicle keeps at least half speed.
									specialSpeed = 0.5f;
								}
								
								
								//fix for vehicles on the opposite direction that are on the collision cone
								float forwardDot = Vector3.Dot(aForward, helper.parentTransform.forward);
								if (forwardDot < 0.0f){
									collisionHandle = false;
								}
							}
							else if (inFrontOfA && !inFrontOfBReverseFlag)
							{
								collisionHandle = true;
							}
							//try with inverted aggresive collision
							if(!collisionHandle){
								// This second pass puts the cone apexes at the vehicles themselves
								// instead of 2 units ahead. That also catches an obstacle less
								// than 2 units in front, which lies behind the shifted apex. B's
								// check here ignores its reverse flag.
								inFrontOfA = IsInFront(a, aForward, a, b);
								inFrontOfBReverseFlag = IsInFront(b, helper.parentTransform.forward, b, a);

								if (inFrontOfA && inFrontOfBReverseFlag)
								{
									if (helper.aiVehicle == null || targetSpeed <= helper.aiVehicle.m_xGameAIVehicle.TargetSpeed) {
										collisionHandle = true;
										specialSpeed = 0.5f;
									}

									//fix for vehicles on the opposite direction that are on the collision cone
									float forwardDot = Vector3.Dot(aForward, helper.parentTransform.forward);
									if (forwardDot < 0.0f){
										collisionHandle = false;
									}
								}
								else if (inFrontOfA && !inFrontOfBReverseFlag)
								{
									collisionHandle = true;
								}
							}
						}
					}else {
						// For a player or idle vehicle only this AI's cone matters, and the floor
						// is 0, letting it stop completely.
						if (first)
						{
							aForward = parentTransform.forward * (reverse ? -1.0f : 1.0f);
							aForwardTargetCalc = a + aForward * 2.0f;
							first = false;
						}
						if (IsInFront(a, aForward, aForwardTargetCalc, b))
						{
							collisionHandle = true;
							specialSpeed = 0.0f;
						}
					}

					if (collisionHandle) {
						canBeSeen = true;

						float speed;
						if (distance < stopDistance) {
							speed = 0.0f;
						} else {
							speed = distance / brakingDistance;
						}

						// With brakingDistance 25 and stopDistance 12.5, a vehicle 20 away gives
						// 0.8. At 10 away the speed is 0, raised to specialSpeed.
						speed = Mathf.Clamp (speed, specialSpeed, 1.0f);

						if (targetSpeed > speed) {
							targetSpeed = speed;
						}
					}
				}
			}
		}

		// True if any helper counted as an obstacle, even when it did not lower targetSpeed
		// further.
		return canBeSeen;
	}

	/// <summary>
	/// The cone has a 25-degree half angle and its apex 2 units along aForward, both flipped when
	/// reverse is set. A point 10 units straight ahead gives 0 degrees and passes; one level with
	/// the apex off to the side gives 90 and fails.
	/// </summary>
	private bool IsInFront (Vector3 aPosition, Vector3 aForward, Vector3 bPosition, bool reverse) {
		Vector3 ab = bPosition - (aPosition + aForward * 2.0f * (reverse ? -1.0f : 1.0f));
		return Vector3.Angle (aForward * (reverse ? -1.0f : 1.0f), ab) < HALF_CONE_ANGLE;
	}
	private bool IsInFront (Vector3 aPosition, Vector3 aForward, Vector3 aForwardTargetCalc, Vector3 bPosition) {
		Vector3 ab = bPosition - aForwardTargetCalc;
		return Vector3.Angle (aForward, ab) < HALF_CONE_ANGLE;
	}

	/// <summary>
	/// Both lists empty counts as the same zone. Otherwise any shared zone object is enough, and
	/// one empty list alone gives false.
	/// </summary>
	private bool InSameZone(List<GameObject> zones){
		if (zones.Count == 0 && zoneList.Count == 0) {
			return true;
		}

		for (int i = 0; i < zoneList.Count; i++) {
			GameObject z = zoneList [i];
			for (int zI = 0; zI < zones.Count; zI++) {
				if (zones [zI] == z) {
					return true;
				}
			}
		}

		return false;
	}
}
