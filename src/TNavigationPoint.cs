using UnityEngine;

/// <summary>
/// One corner of a navigation path. m_fSpeedLimit is the speed limit of the road section the point
/// lies on, 0 for points off the road.
/// </summary>
public class TNavigationPoint
{
	public Vector3		m_vPosition;
	public float		m_fSpeedLimit;

	//----------------------------------------------------------
	public TNavigationPoint( Vector3 vPosition, float fSpeedLimit )
	{
		m_vPosition = vPosition;
		m_fSpeedLimit = fSpeedLimit;
	}
}
