/*
 * Scene-wide holder of default braking and stopping distances for vehicles and planes, found
 * lazily through me and then cached. AddHelper builds a child GameObject under the given
 * transform, zeroes its local placement, attaches a VehicleCollisionAvoidanceHelper and hands it
 * the type, the distances and the transform's AIVehicle.
 */
using UnityEngine;

public class VehicleCollisionAvoidance : MonoBehaviour {

	private static VehicleCollisionAvoidance _me = null;
    public static VehicleCollisionAvoidance me {
    	get {
    	    if (_me == null) {
                _me = GameObject.FindObjectOfType<VehicleCollisionAvoidance>();
            }
            return _me;
        }
    }

	public enum AIType {
		Vehicle,
		Plane
	}

	private static int namingCount = 0;

	public float vehicleBrakeDistance = 25.0f;
	public float vehicleStopDistance = 12.5f;

	public float planeBrakeDistance = 50.0f;
	public float planeStopDistance = 15.0f;

	public static VehicleCollisionAvoidanceHelper AddHelper (Transform trans, AIType aiType, float brakeDistance, float stopDistance){
		GameObject newHelperObj = new GameObject("VehicleCollisionAvoidanceHelper ("+namingCount+")");
		Transform newHelperObjTrans = newHelperObj.transform;
		VehicleCollisionAvoidanceHelper helper = newHelperObj.AddComponent<VehicleCollisionAvoidanceHelper>();
		namingCount++;

		helper.parentTransform = trans;

		newHelperObjTrans.SetParent (trans);
		newHelperObjTrans.localPosition = Vector3.zero;
		newHelperObjTrans.localRotation = Quaternion.identity;
		newHelperObjTrans.localScale = Vector3.one;

		helper.aiType = aiType;
		helper.brakingDistance = brakeDistance;
		helper.stopDistance = stopDistance;
		// This is null when trans has no AIVehicle, and the helper's HandleCollision then returns
		// false.
		helper.aiVehicle = trans.GetComponent<AIVehicle>();
		return helper;
	}
}
