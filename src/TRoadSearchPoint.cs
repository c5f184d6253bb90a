using UnityEngine;

/// <summary>
/// The road point where a search starts or ends: its position, the section it belongs to, its index
/// in that section and its distance along the section from the section's first point.
/// </summary>
public class TRoadSearchPoint
{
	public Vector3			m_vPosition;
	public RoadSection		m_xSection;
	public int				m_iIndex;
	public float			m_fOffset;
}
