using UnityEngine;

/// <summary>
/// A place the game camera can be put at. The camera is parented to the spot, so it follows
/// whatever moves the spot (orbit rig, vehicle camera, a vehicle's front view).
/// </summary>
public class CameraSpot : MonoBehaviour
{
	/// <summary>
	/// The spot the camera sits at now; only one spot is active at a time.
	/// </summary>
	private static CameraSpot ms_xActive = null;

	private Camera m_xCamera = null;
	private ECameraMode m_eMode = ECameraMode.Normal;

	public ECameraMode CameraMode { get { return m_eMode; } }

	public void Activate(Camera xCamera)
	{
		m_xCamera = xCamera;
		ms_xActive = this;
		xCamera.transform.SetParent(transform);
		xCamera.transform.localPosition = Vector3.zero;
		xCamera.transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// True while the camera sits at this spot; another spot's Activate takes it away.
	/// </summary>
	public bool activeAssociatedCamera()
	{
		return ms_xActive == this && m_xCamera != null && m_xCamera.transform.parent == transform;
	}

	public void SetMode(ECameraMode eMode)
	{
		m_eMode = eMode;
	}
}
