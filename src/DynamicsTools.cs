/*
 * On start, moves the attached Rigidbody's center of mass and HingeJoint anchor to the local
 * positions of marker transforms: a custom one or a "MassCenter" child for mass, and a
 * "HingeAnchor" child for the hinge. Each setting is skipped when its component or marker is
 * missing.
 */
using Ralleno.Framework20;
using TMPro;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

 
public class DynamicsTools : MonoBehaviour {

	[Header("Will search for \"MassCenter\" object if left null")]
	[SerializeField]
	Transform CustomCenterOfMass;


	public DynamicsTools() {	}
    // Use this for initialization
    void Start(){
        // if Custom Center of Mass is left null, search for the default one 
        Transform localCOM = CustomCenterOfMass == null ? transform.Find("MassCenter") : CustomCenterOfMass;

        Rigidbody localRigidbody = GetComponent<Rigidbody>();


        if (localRigidbody != null && localCOM != null){
            localRigidbody.centerOfMass = localCOM.localPosition;
        }
        // transform.Find with a plain name searches only direct children, so a deeper marker is
        // not found and the anchor keeps its inspector value.
        Transform hingeAnchor = transform.Find("HingeAnchor");
        HingeJoint localHinge = GetComponent<HingeJoint>();
        if (localHinge != null && hingeAnchor != null){
            localHinge.anchor = hingeAnchor.localPosition;
        }
    }

	private void OnDrawGizmos()
	{
        Transform localCOM = transform.Find("MassCenter");

        Rigidbody localRigidbody = GetComponent<Rigidbody>();

        if (localRigidbody != null && localCOM != null){
		} 

        Transform hingeAnchor = transform.Find("HingeAnchor");

		HingeJoint localHinge = GetComponent<HingeJoint>();
		if (localHinge != null && hingeAnchor != null){
		}

    }
}
