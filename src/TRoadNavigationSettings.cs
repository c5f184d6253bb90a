using System;
using UnityEngine;

/// <summary>
/// How a path is made. The path starts at the start point (m_bMakeStartOffNavigationPath) or at the
/// road point nearest to it, and ends at the end point (m_bMakeEndOffNavigationPath) or at the road
/// point nearest to it. The direction settings add a straight lead-in along m_vStartDirection and a
/// straight lead-out along m_vEndDirection. m_fUseDirectPath != 0 skips the road network.
/// </summary>
public class TRoadNavigationSettings
{
	public bool				m_bPlayer;
	public bool				m_bUseStartDirection;
	public Vector3			m_vStartDirection;
	public float			m_fStartDirectionLength = 5f;
	public bool				m_bUseEndDirection;
	public Vector3			m_vEndDirection;
	public float			m_fEndDirectionLength = 3f;
	public bool				m_bMakeStartOffNavigationPath = true;
	public bool				m_bMakeEndOffNavigationPath = true;
	public float			m_fMinTurningRadius = 3f;
	public float			m_fTopSpeed;
	public int				m_fUseDirectPath;
	public RoadNavigation	m_xRoadNavigation;

	//----------------------------------------------------------
	/// <summary>
	/// The path cache keys on this, so equal settings give equal hashes.
	/// </summary>
	public override int GetHashCode()
	{
		HashCode xHash = new HashCode();
		xHash.Add( m_bPlayer );
		xHash.Add( m_bUseStartDirection );
		xHash.Add( m_vStartDirection.x );
		xHash.Add( m_vStartDirection.y );
		xHash.Add( m_vStartDirection.z );
		xHash.Add( m_fStartDirectionLength );
		xHash.Add( m_bUseEndDirection );
		xHash.Add( m_vEndDirection.x );
		xHash.Add( m_vEndDirection.y );
		xHash.Add( m_vEndDirection.z );
		xHash.Add( m_fEndDirectionLength );
		xHash.Add( m_bMakeStartOffNavigationPath );
		xHash.Add( m_bMakeEndOffNavigationPath );
		xHash.Add( m_fMinTurningRadius );
		xHash.Add( m_fTopSpeed );
		xHash.Add( m_fUseDirectPath );
		return xHash.ToHashCode();
	}
}
