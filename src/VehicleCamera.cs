/*
 * Orbits a camera around TransformTarget. Each Update first syncs distanceScale with the
 * CameraSpot mode and lets the scroll wheel adjust it. It then builds an offset from the flattened
 * target-to-camera direction, the distance and the pitch, and turns that offset by look input.
 * Finally it moves the camera and eases its rotation toward the target. Pitch m_fY changes only
 * after the offset is built, so new vertical input shows on the next frame.
 */
using UnityEngine;
using Rewired;

public class VehicleCamera : MonoBehaviour
{
	/// <summary>
	/// Distance is -Offset.z times this scale, so with the default Offset it runs from 10 to 17
	/// units.
	/// </summary>
	private static float MIN_DISTANCE_SCALE = 1;
	private static float MAX_DISTANCE_SCALE = 1.7f;
	private const float SENSITIVITY_MAX = 3f;
	private const float SENSITIVITY_MIN = 1f;

	public Vector3 Offset = new Vector3(0.0f, 2.0f, -10.0f);
	public Transform TransformTarget = null;
	public float distanceScale = MIN_DISTANCE_SCALE;

	public Vehicle LastVehicle = null;
	public bool cameraModeDirty = true;

	#region Private_Fields
	
	private float m_fY = 0.0f;
	
	[HideInInspector]
	public CameraSpot m_xCamera = null;
	private Vector3 m_xPrevPos;
	private ECameraMode cameraMode;

	#endregion

	#region Monobehaviour_Methods

	void Start()
	{
		m_xCamera = GetComponent<CameraSpot>();
	}

	void Update()
	{
		// Only update when active
		if (!m_xCamera.activeAssociatedCamera())
			return;
		
		if (TransformTarget == null)
			return;

		//////////////////////////////////////////////////////////////////////////
		if(LastVehicle != null && !LastVehicle.m_bActive && TInput.GetInputDown("VehicleCameraChange")){
			// Cycles through camera modes, skipping Front and wrapping to the first
			// mode after the last enum value.
			int nextMode = (int)cameraMode + 1;
			if (nextMode == (int)ECameraMode.Front){
				nextMode++;
			}
			// Wrapping by the value count expects the enum values to run from 0 without gaps.
			if(nextMode >= System.Enum.GetValues(typeof(ECameraMode)).Length){
				nextMode = 0;
			}
			m_xCamera.SetMode((ECameraMode)nextMode);

		}

		// cameraModeDirty forces this block on the first Update. NormalMiddle gives 1.35, and any
		// other mode keeps the current scale.
		if(m_xCamera.CameraMode != cameraMode || cameraModeDirty){
			cameraMode = m_xCamera.CameraMode;
			cameraModeDirty = false;
			switch(cameraMode){
				case ECameraMode.Normal: {
					distanceScale = MIN_DISTANCE_SCALE;
				} break;

				case ECameraMode.NormalMiddle: {
					distanceScale = (MIN_DISTANCE_SCALE + (MAX_DISTANCE_SCALE - MIN_DISTANCE_SCALE) * 0.5f);
				} break;

				case ECameraMode.NormalFar: {
					distanceScale = MAX_DISTANCE_SCALE;
				} break;
			}
		}

		float fDeltaScroll = Input.GetAxis("Mouse ScrollWheel"); 
		// A positive scroll of 0.2 lowers the scale by 0.1, pulling the camera closer, before the
		// clamp.
		distanceScale -= fDeltaScroll * 0.5f;
		distanceScale = Mathf.Clamp(distanceScale, MIN_DISTANCE_SCALE, MAX_DISTANCE_SCALE);
		
		//////////////////////////////////////////////////////////////////////////
		
		Vector3 xDesiredCameraPosition = transform.position - TransformTarget.position;
		xDesiredCameraPosition.y = 0.0f;
		float fDistance = -Offset.z * distanceScale;
		xDesiredCameraPosition = xDesiredCameraPosition.normalized * Mathf.Cos(m_fY * Mathf.Deg2Rad) * fDistance;

		// Offset.z is negative by default, so a negative pitch lifts the camera: at -30 degrees
		// and Offset.z -10 this gives +5 before Offset.y is added.
		xDesiredCameraPosition.y = Mathf.Sin(m_fY * Mathf.Deg2Rad) * Offset.z;
		
		xDesiredCameraPosition.y += TransformTarget.position.y + Offset.y;

		//////////////////////////////////////////////////////////////////////////
		
		float fSpeed = 30.0f * Time.deltaTime;

		float yAxisLook = TInput.GetAxisMouseCondition("VehicleLookVertical", 1) * fSpeed;
		float xAxisLook = TInput.GetAxisMouseCondition("VehicleLookHorizontal", 1) * fSpeed;

		if(ReInput.controllers.GetLastActiveControllerType() != ControllerType.Keyboard){
			// Maps Sensitivity linearly onto 1 to 3, so 0.5 gives 2. Keyboard input skips both
			// this scaling and the Y inversion.
			float currentSensitivity = MainOptionsManager.me.m_xOptions.m_xControls.Sensitivity * (SENSITIVITY_MAX - SENSITIVITY_MIN) + SENSITIVITY_MIN;
			xAxisLook *= currentSensitivity;
			yAxisLook *= currentSensitivity;

			if(MainOptionsManager.me.m_xOptions.m_xControls.InvertY){
				yAxisLook = -1 * yAxisLook;
			}
		}
		if (xAxisLook != 0.0f)
		{
			Quaternion xRotY = Quaternion.Euler(0.0f, xAxisLook, 0.0f);
			xDesiredCameraPosition = xRotY * xDesiredCameraPosition;
		}
		
		m_fY = Mathf.Clamp(m_fY + yAxisLook * 0.4f, -60.0f, 24.0f);
		
		//////////////////////////////////////////////////////////////////////////

		Vector3 xNewPos = TransformTarget.position + xDesiredCameraPosition;
		float fMagnitude = (xNewPos - transform.position).magnitude;
		// Below a 0.001 move the transform is left as is. Otherwise the rotation goes 90% of the
		// way toward looking along the offset at the target.
		if (fMagnitude > 0.001f)
		{
			transform.position = xNewPos;

			Quaternion xNewRot;
			xNewRot = new Quaternion();
			xNewRot.SetLookRotation(-xDesiredCameraPosition.normalized);
			
			transform.rotation = Quaternion.Slerp(transform.rotation, xNewRot, 0.9f);
		}

		float fMagnitudePrev = (m_xPrevPos - TransformTarget.position).magnitude;
		if (fMagnitudePrev > 0.001f)
		{
			m_xPrevPos = TransformTarget.position;
		}
	}

	public void SetDistanceMin(){
		distanceScale = MIN_DISTANCE_SCALE;
	}

	public void SetDistanceMax(){
		distanceScale = MAX_DISTANCE_SCALE;
	}

	#endregion
}
