/*
 * Lets the player reset the active vehicle: when the VehicleReset input fires and the vehicle is
 * nearly stopped, its rotation is set to identity and all of its velocity is zeroed.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarSwitcher : MonoBehaviour
{
    public List<Vehicle> Vehicles;
    public Transform SpawnPoints;
    public Map Map;

    Vehicle m_xActiveVehicle;

	void Start ()
	{
	}

	void Update ()
	    {
	        if (TInput.GetInputDown("VehicleReset") && m_xActiveVehicle != null)
	        {
	            // A speed of at least 1 blocks the reset. Position is left unchanged.
	            if (m_xActiveVehicle.m_xBody.velocity.magnitude < 1)
	            {
	                Transform xTransform = m_xActiveVehicle.transform;
	                xTransform.rotation = Quaternion.identity;
	                Rigidbody xBody = m_xActiveVehicle.m_xBody;
	                xBody.velocity = Vector3.zero;
	                xBody.angularVelocity = Vector3.zero;
	            }
	        }
	    }
}
