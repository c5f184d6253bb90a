/*
 * Caches road paths in front of RoadNavigation._FindPath, keyed by the two endpoints and a
 * settings hash. FindPath returns a stored path when both endpoints lie within 0.4 units of a
 * stored pair under the same hash. Otherwise it computes a new path and stores it, null results
 * included. Each Clear drops entries not hit since the previous Clear and resets the counters of
 * the rest. TSearchNode is a search state ordered by estimated total distance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

class TSearchNode : IComparable<TSearchNode>
{
	public RoadSection			m_xSection;
	public RoadIntersection		m_xIntersection;

	public List<RoadSection>	m_axVisitedSection = new List<RoadSection>();
	public List<RoadIntersection> m_axVisitedIntersection = new List<RoadIntersection>();
	public float				m_fDistance;
	public TRoadSearchPoint		m_xStart;
	public TRoadSearchPoint		m_xEnd;
	public float				m_fDistance0;

	public TSearchNode()
	{
	}

	public TSearchNode( RoadSection xSection, RoadIntersection xIntersection, List<RoadSection> axVisitedSection, List<RoadIntersection> axVisitedIntersection, float fDistance, TRoadSearchPoint xStart, TRoadSearchPoint xEnd )
	{
		m_xSection = xSection;
		m_xIntersection = xIntersection;
		// Copies the visited lists so that branches of the search don't share them.
		m_axVisitedSection = axVisitedSection != null ? new List<RoadSection>( axVisitedSection ) : new List<RoadSection>();
		m_axVisitedIntersection = axVisitedIntersection != null ? new List<RoadIntersection>( axVisitedIntersection ) : new List<RoadIntersection>();
		m_fDistance = fDistance;
		m_xStart = xStart;
		m_xEnd = xEnd;
		// Estimated total: the distance travelled so far plus the straight line from this
		// section's position to the goal. For example, travelled 20 with the goal 15 away gives
		// 35.
		m_fDistance0 = ( xSection.transform.position - xEnd.m_vPosition ).magnitude + fDistance;
	}

	public int CompareTo( TSearchNode x )
	{
		return m_fDistance0.CompareTo( x.m_fDistance0 );
	}
}

public class TPathCache
{
	public Vector3				m_vPoint0;
	public Vector3				m_vPoint1;
	public TNavigationPoint[]	m_axPath;
	public int					m_iSettingsHash;
	public int					m_iUsed;
}

class TRoadNavigationCache
{
	public RoadNavigation			m_xNavigation;
	public int						m_iCacheUses;
	public List<TPathCache>			m_axCache = new List<TPathCache>();

	public TRoadNavigationCache( RoadNavigation xNavigation )
	{
		m_xNavigation = xNavigation;
	}
	
	public void Clear()
	{
		for( int a = 0; a < m_axCache.Count; a++ )
		{
			if( m_axCache[ a ].m_iUsed == 0 )
			{
				// a-- keeps the index on the item that slid into the removed slot. A new entry
				// starts at zero, so one not hit before the next Clear is dropped.
				m_axCache.RemoveAt( a-- );
			}
			else
			{
				m_axCache[ a ].m_iUsed = 0;
			}
		}

		m_iCacheUses = 0;
	}

	public TNavigationPoint[] FindPath( Vector3 vPoint0, Vector3 vPoint1, TRoadNavigationSettings xSettings )
	{
		if( m_xNavigation == null )
		{
			return null;
		}

		// Entries are matched by hash only, so two settings objects with equal hashes share cached
		// paths.
		int			iSettingsHash = xSettings.GetHashCode(); 

		foreach( TPathCache x in m_axCache )
		{
			if( x.m_iSettingsHash != iSettingsHash )
			{
				continue;
			}

			if( ( x.m_vPoint0 - vPoint0 ).magnitude >= 0.4f )
			{
				continue;
			}

			if( ( x.m_vPoint1 - vPoint1 ).magnitude >= 0.4f )
			{
				continue;
			}

			x.m_iUsed++;
			m_iCacheUses++;

			return x.m_axPath;
		}

		TNavigationPoint[]			axPath = m_xNavigation._FindPath( vPoint0, vPoint1, xSettings );

		TPathCache			xCache = new TPathCache();
		xCache.m_vPoint0 = vPoint0;
		xCache.m_vPoint1 = vPoint1;
		xCache.m_axPath = axPath;
		xCache.m_iSettingsHash = iSettingsHash;
		m_axCache.Add( xCache );

		return axPath;
	}
}
