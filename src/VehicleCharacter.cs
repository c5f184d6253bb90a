/*
 * Drives a vehicle's seated character each frame by choosing or restoring its materials, showing
 * or hiding its renderers, and feeding steering and operating state into its Animator. Awake
 * caches the Animator, the parent Vehicle and AIVehicle, and the child renderers, and LateUpdate
 * reads their state every frame. AI vehicles take steering from the AI record and player vehicles
 * take it from Vehicle.Steering. GetSaveData and LoadData match material choices by array index.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class VehicleCharacter : MonoBehaviour {

	[SerializeField]
	private MaterialFromList[] materialSelections;

	private Animator characterAnimator;
	private Renderer[] renderers;

	private Vehicle vehicle;
	private AIVehicle aiVehicle;

	private float nextAltIdleTimeS;// Periodically do an alternative behaviour (which just requires an animation state to be set)

	private bool visible = true;// Renderer state: don't set renderers multiple times if no change

	public void SetNewRandomCharacter() {
		if(materialSelections == null) {
			return;
		}
		for(int m = 0; m < materialSelections.Length; m++) {
			materialSelections[m].SetRandomMaterial();
		}
	}

	private void Awake() {
		characterAnimator = GetComponent<Animator>();
		vehicle = GetComponentInParent<Vehicle>();
		aiVehicle = GetComponentInParent<AIVehicle>();
		renderers = GetComponentsInChildren<Renderer>();
	}

	// Use this for initialization
	private void Start() {
		nextAltIdleTimeS = Time.time + Random.Range(5.0f, 15.0f);
	}

	private void LateUpdate() {
		// Handle visibility
		bool visible = false;
		if(vehicle != null) {
			if(vehicle.m_bAI && (vehicle.m_xGameVehicle.m_xAICompany != null || vehicle.m_xGameVehicle.m_xPersonnelDriver != null)) {
				// An AI vehicle with a company or a driver shows its character while Outside or
				// Working. It also shows it while Parked, but only if the AI record is valid and
				// not done.
				visible = vehicle.m_xGameVehicle.m_eStatus == EVehicleStatus.Outside || vehicle.m_xGameVehicle.m_eStatus == EVehicleStatus.Working || (vehicle.m_xGameVehicle.m_eStatus == EVehicleStatus.Parked && aiVehicle != null && aiVehicle.m_xGameAIVehicle.m_bValid && !aiVehicle.m_xGameAIVehicle.m_bDone);
			} else {
				visible = false;
			}
			if(!visible) {
				// An active vehicle always shows its character, whatever the AI checks decided.
				visible = vehicle.m_bActive;
			}
		}
		// Renderers are only touched when visibility changes from the cached field.
		if(visible != this.visible) {
			this.visible = visible;
			if(renderers != null) {
				for(int r = 0; r < renderers.Length; r++) {
					MaterialFromList mfl = renderers[r].GetComponent<MaterialFromList>();
					// Renderers whose MaterialFromList reports Hidden are skipped, so a hidden
					// material choice stays hidden.
					if(mfl == null || !mfl.Hidden()) {
						renderers[r].enabled = visible;
					}
				}
			}
		}
		// Handle animations
		if(Time.time >= nextAltIdleTimeS) {
			// The next trigger is rescheduled 5 to 15 seconds ahead. For example, at time 100 it
			// falls between 105 and 115.
			nextAltIdleTimeS = Time.time + Random.Range(5.0f, 15.0f);
			if(characterAnimator != null) {
				characterAnimator.SetTrigger("alt idle");
			}
		}
		// Handle AI
		if(aiVehicle != null) {
			// This also runs with no Vehicle at all, so an AIVehicle on its own can drive the
			// animator.
			if(vehicle == null || vehicle.m_bAI) {
				bool operate = false;
				// Operate is set only while the active flight sub-task is the main task and is
				// being performed.
				if(vehicle != null && vehicle.m_xGameVehicle.m_xTask.m_eTask == EVehicleTask.FlightTask && vehicle.m_xGameVehicle.m_xTask.m_xFlightTask != null && vehicle.m_xGameVehicle.m_xTask.m_xFlightTask.GetActiveTask() != null && vehicle.m_xGameVehicle.m_xTask.m_xFlightTask.GetActiveTask().m_bMainTask && vehicle.m_xGameVehicle.m_xTask.m_xFlightTask.GetActiveTask().m_eStatus == ETaskStatus.PerformingTask) {
					operate = true;
				}
				characterAnimator.SetBool("operate", operate);
				if(!aiVehicle.m_xGameAIVehicle.m_bValid || aiVehicle.m_xGameAIVehicle.m_bDone) {
					characterAnimator.SetBool("left", false);
					characterAnimator.SetBool("right", false);
				} else {
					// For AI, positive steering means left, and ±0.01 is a dead zone. A steering
					// of -0.4 gives right true, a right amount of 0.4 and a left amount of 0.
					characterAnimator.SetBool("left", aiVehicle.m_xGameAIVehicle.m_fSteering > 0.01f);
					characterAnimator.SetFloat("left amount", Mathf.Clamp(aiVehicle.m_xGameAIVehicle.m_fSteering, 0.0f, 1.0f));
					characterAnimator.SetBool("right", aiVehicle.m_xGameAIVehicle.m_fSteering < -0.01f);
					characterAnimator.SetFloat("right amount", Mathf.Clamp(aiVehicle.m_xGameAIVehicle.m_fSteering * -1.0f, 0.0f, 1.0f));
				}
			}
		}
		// Handle player
		if(vehicle != null) {
			if(!vehicle.m_bAI) {
				characterAnimator.SetBool("operate", vehicle.m_bActive && vehicle.m_xGameVehicle.m_bActiveForOperateOnly);
				// Turning flags are cleared when the vehicle is inactive or is active only to
				// operate.
				if(!vehicle.m_bActive || vehicle.m_xGameVehicle.m_bActiveForOperateOnly) {
					characterAnimator.SetBool("left", false);
					characterAnimator.SetBool("right", false);
				} else {
					// Player steering has the opposite sign to AI steering, so a negative value
					// turns left.
					characterAnimator.SetBool("left", vehicle.Steering < -0.01f);
					characterAnimator.SetFloat("left amount", Mathf.Clamp(vehicle.Steering * -1.0f, 0.0f, 1.0f));
					characterAnimator.SetBool("right", vehicle.Steering > 0.01f);
					characterAnimator.SetFloat("right amount", Mathf.Clamp(vehicle.Steering, 0.0f, 1.0f));
				}
			}
		}
	}

	#region Save

	public void LoadData(VehicleCharacterData vehicleCharacterData) {
		if(materialSelections != null && vehicleCharacterData.materialSelections != null) {
			for(int m = 0; m < materialSelections.Length; m++) {
				// Loading stops at the shorter list. Extra saved entries are ignored, and extra
				// local selections keep their current material.
				if(m < vehicleCharacterData.materialSelections.Count) {
					materialSelections[m].LoadData(vehicleCharacterData.materialSelections[m]);
				} else {
					break;
				}
			}
		}
	}

	public VehicleCharacterData GetSaveData() {
		VehicleCharacterData data = new VehicleCharacterData();
		data.version = 0;
		data.materialSelections = new List<MaterialFromListData>();
		if(materialSelections != null) {
			for(int m = 0; m < materialSelections.Length; m++) {
				// Entries are stored in array order, which LoadData relies on to match them back
				// up.
				data.materialSelections.Add(materialSelections[m].GetSaveData());
			}
		}
		return data;
	}

	#endregion
}
