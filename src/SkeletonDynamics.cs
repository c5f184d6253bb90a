using UnityEngine;

/// <summary>
/// SkeletonDynamics.
/// </summary>
public class SkeletonDynamics : MonoBehaviour
{
	public bool m_bEnable = true;
	public Transform Body;
	public bool LockPosition = true;
	public bool LockOrientation = true;
	private Vector3 m_xOffset;

	// Use this for initialization
	void Start()
	{
		// Offset from Body is fixed at Start; Body must be set then.
		m_xOffset = Body.transform.position - transform.position;
	}

	// Update is called once per frame
	void FixedUpdate()
	{
		if( Body != null && m_bEnable )
		{
			// Runs in FixedUpdate to follow the physics body.
			if( LockPosition ) transform.position = Body.transform.position - m_xOffset;
			if( LockOrientation ) transform.eulerAngles = Body.transform.eulerAngles;
		}
	}
}
