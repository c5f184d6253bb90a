using UnityEngine;

/// <summary>
/// One corner of a navigation path.
/// </summary>
public class TNavigationPoint
{
	public Vector3		m_vPosition;

	//----------------------------------------------------------
	public TNavigationPoint( Vector3 vPosition, float fSpeedLimit )
	{
		m_vPosition = vPosition;
	}
}
