using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Path finder over the road network made of the RoadSections below this object (one navigation for
/// the roads, one for the plane taxiways). A path runs from the road point nearest the start to the
/// one nearest the end, over the sections joined at RoadIntersections; sections marked OneWay are
/// driven from their first point to their last only.
/// </summary>
public class RoadNavigation : MonoBehaviour
{
	TRoadNavigationCache		m_xCache;

	//----------------------------------------------------------
	/// <summary>
	/// Called each day: the cache keeps only the routes requested since the last call.
	/// </summary>
	public void Clear()
	{
		if( m_xCache != null )
		{
			m_xCache.Clear();
		}
	}

	//----------------------------------------------------------
	public TNavigationPoint[] FindPath( Vector3 vFrom, Vector3 vTo, TRoadNavigationSettings xSettings )
	{
		if( m_xCache == null )
		{
			m_xCache = new TRoadNavigationCache( this );
		}

		return m_xCache.FindPath( vFrom, vTo, xSettings );
	}

	//----------------------------------------------------------
	/// <summary>
	/// The path of FindPath made drivable with the settings' turning radius; null without one.
	/// </summary>
	public TNavigationPiece[] FindSmoothPath( Vector3 vFrom, Vector3 vTo, TRoadNavigationSettings xSettings )
	{
		TNavigationPoint[]			axPath = FindPath( vFrom, vTo, xSettings );

		if( axPath == null )
		{
			return null;
		}

		return SmoothenPath( new List<TNavigationPoint>( axPath ), xSettings.m_fMinTurningRadius );
	}

	//----------------------------------------------------------
	/// <summary>
	/// Uncached search. The path is: the start point (when made off the road), a lead-in along the
	/// start direction, the road points, a lead-out along the end direction and the end point (when
	/// made off the road). Road points that would make the path turn back at the joins are left
	/// out. Null when the two ends are not connected by the roads.
	/// </summary>
	public TNavigationPoint[] _FindPath( Vector3 vFrom, Vector3 vTo, TRoadNavigationSettings xSettings )
	{
		bool						bDirect = xSettings.m_fUseDirectPath != 0;
		List<TNavigationPoint>		axHead = new List<TNavigationPoint>();
		List<TNavigationPoint>		axRoad = new List<TNavigationPoint>();
		List<TNavigationPoint>		axTail = new List<TNavigationPoint>();

		if( !bDirect )
		{
			axRoad = SearchRoad( vFrom, vTo );

			if( axRoad == null )
			{
				return null;
			}
		}

		if( bDirect || xSettings.m_bMakeStartOffNavigationPath )
		{
			axHead.Add( new TNavigationPoint( vFrom, 0f ) );
		}

		if( bDirect || xSettings.m_bMakeEndOffNavigationPath )
		{
			axTail.Add( new TNavigationPoint( vTo, 0f ) );
		}

		// The lead-in starts at the first point of the path, the lead-out ends at its last.
		if( xSettings.m_bUseStartDirection )
		{
			if( axHead.Count == 0 )
			{
				axHead.Add( axRoad[ 0 ] );
				axRoad.RemoveAt( 0 );
			}

			axHead.Add( new TNavigationPoint( axHead[ 0 ].m_vPosition + Flat( xSettings.m_vStartDirection ).normalized * xSettings.m_fStartDirectionLength, 0f ) );
		}

		if( xSettings.m_bUseEndDirection && axTail.Count + axRoad.Count > 0 )
		{
			if( axTail.Count == 0 )
			{
				axTail.Add( axRoad[ axRoad.Count - 1 ] );
				axRoad.RemoveAt( axRoad.Count - 1 );
			}

			axTail.Insert( 0, new TNavigationPoint( axTail[ 0 ].m_vPosition - Flat( xSettings.m_vEndDirection ).normalized * xSettings.m_fEndDirectionLength, 0f ) );
		}

		// A join point is dropped when reaching it means heading away from the point after it.
		while( axHead.Count > 0 && axRoad.Count > 0 && ( axRoad.Count > 1 || axTail.Count > 0 ) &&
			Vector3.Dot( Flat( axRoad[ 0 ].m_vPosition - axHead[ axHead.Count - 1 ].m_vPosition ), Flat( ( axRoad.Count > 1 ? axRoad[ 1 ] : axTail[ 0 ] ).m_vPosition - axRoad[ 0 ].m_vPosition ) ) < 0f )
		{
			axRoad.RemoveAt( 0 );
		}

		while( axTail.Count > 0 && axRoad.Count > 0 && ( axRoad.Count > 1 || axHead.Count > 0 ) &&
			Vector3.Dot( Flat( axRoad[ axRoad.Count - 1 ].m_vPosition - ( axRoad.Count > 1 ? axRoad[ axRoad.Count - 2 ] : axHead[ axHead.Count - 1 ] ).m_vPosition ), Flat( axTail[ 0 ].m_vPosition - axRoad[ axRoad.Count - 1 ].m_vPosition ) ) < 0f )
		{
			axRoad.RemoveAt( axRoad.Count - 1 );
		}

		List<TNavigationPoint>		axPath = new List<TNavigationPoint>();

		foreach( List<TNavigationPoint> axPart in new List<TNavigationPoint>[] { axHead, axRoad, axTail } )
		{
			foreach( TNavigationPoint x in axPart )
			{
				AddPoint( axPath, x );
			}
		}

		return axPath.ToArray();
	}

	//----------------------------------------------------------
	/// <summary>
	/// Turns a corner path into drivable pieces on the ground plane (x, z): straight lines joined by
	/// arcs of fRadius, each arc touching both lines of its corner. A segment too short to hold the
	/// arcs at its two ends shrinks them (with their radii) until they fit; a turn straight back
	/// turns on a circle, over a point two radii to the left. Null when fewer than two distinct
	/// points are given.
	/// </summary>
	public static TNavigationPiece[] SmoothenPath( List<TNavigationPoint> axPath, float fRadius )
	{
		List<Vector2>			avPoint = new List<Vector2>();

		foreach( TNavigationPoint x in axPath )
		{
			Vector2			v = new Vector2( x.m_vPosition.x, x.m_vPosition.z );

			if( avPoint.Count == 0 || ( v - avPoint[ avPoint.Count - 1 ] ).magnitude > 0.001f )
			{
				avPoint.Add( v );
			}
		}

		// A turn straight back becomes two right-angled corners that turn on one circle.
		for( int i = 1; i < avPoint.Count - 1; i++ )
		{
			Vector2			v0 = ( avPoint[ i ] - avPoint[ i - 1 ] ).normalized;
			Vector2			v1 = ( avPoint[ i + 1 ] - avPoint[ i ] ).normalized;

			if( Mathf.Acos( Mathf.Clamp( v0.x * v1.x + v0.y * v1.y, -1f, 1f ) ) > Mathf.PI - 0.01f )
			{
				avPoint.Insert( i + 1, avPoint[ i ] + new Vector2( -v0.y, v0.x ) * 2f * Mathf.Max( fRadius, 0f ) );
			}
		}

		int				n = avPoint.Count;

		if( n < 2 )
		{
			return null;
		}

		// An arc turning by angle a touches its two lines r * tan(a/2) before and after the corner,
		// e.g. a right angle with radius 3 takes 3 units off each line.
		float[]			afTangent = new float[ n ];
		float[]			afRadius = new float[ n ];

		for( int i = 1; i < n - 1; i++ )
		{
			Vector2			v0 = ( avPoint[ i ] - avPoint[ i - 1 ] ).normalized;
			Vector2			v1 = ( avPoint[ i + 1 ] - avPoint[ i ] ).normalized;
			float			fAngle = Mathf.Acos( Mathf.Clamp( v0.x * v1.x + v0.y * v1.y, -1f, 1f ) );

			afRadius[ i ] = Mathf.Max( fRadius, 0f );
			afTangent[ i ] = afRadius[ i ] * (float)Math.Tan( fAngle * 0.5f );
		}

		// Arcs too long for their segment shrink, radius and all, to the largest that fits, e.g.
		// radius 8 at a right angle after a lead-in of 5 turns with radius 5.
		for( int i = 1; i < n; i++ )
		{
			float			fFit = ( avPoint[ i ] - avPoint[ i - 1 ] ).magnitude / ( afTangent[ i - 1 ] + afTangent[ i ] + 0.001f );

			for( int j = i - 1; j <= i && fFit < 1f; j++ )
			{
				afTangent[ j ] *= fFit;
				afRadius[ j ] *= fFit;
			}
		}

		List<TNavigationPiece>		axPiece = new List<TNavigationPiece>();
		Vector2						vCurrent = avPoint[ 0 ];

		for( int i = 1; i < n - 1; i++ )
		{
			Vector2			v0 = ( avPoint[ i ] - avPoint[ i - 1 ] ).normalized;
			Vector2			v1 = ( avPoint[ i + 1 ] - avPoint[ i ] ).normalized;
			float			fCross = v0.x * v1.y - v0.y * v1.x;

			// Straight on, or no radius: the lines meet at the corner itself.
			if( afTangent[ i ] < 0.001f || Mathf.Abs( fCross ) < 0.0001f )
			{
				AddLine( axPiece, vCurrent, avPoint[ i ] );
				vCurrent = avPoint[ i ];
				continue;
			}

			Vector2			vArc0 = avPoint[ i ] - v0 * afTangent[ i ];
			Vector2			vArc1 = avPoint[ i ] + v1 * afTangent[ i ];
			// The centre lies on the inner side of the turn: left of v0 for a counter-clockwise turn.
			Vector2			vNormal = fCross > 0f ? new Vector2( -v0.y, v0.x ) : new Vector2( v0.y, -v0.x );

			AddLine( axPiece, vCurrent, vArc0 );
			axPiece.Add( new TNavigationArc( vArc0 + vNormal * afRadius[ i ], vArc0, vArc1 ) );
			vCurrent = vArc1;
		}

		AddLine( axPiece, vCurrent, avPoint[ n - 1 ] );

		return axPiece.Count > 0 ? axPiece.ToArray() : null;
	}

	//----------------------------------------------------------
	public static void DrawPath( TNavigationPiece[] axPath, Color xColor, float fY, float fStep, float fTime )
	{
		if( axPath == null )
		{
			return;
		}

		foreach( TNavigationPiece x in axPath )
		{
			x.Draw( xColor, fY, fStep, fTime );
		}
	}

	//----------------------------------------------------------
	// Search
	//----------------------------------------------------------
	/// <summary>
	/// Shortest road route between the road points nearest vFrom and vTo. Nodes are intersections
	/// reached over a section; they are expanded best first (TSearchNode order), an intersection is
	/// kept only when reached shorter than before, and the search runs until no open node can beat
	/// the best route found.
	/// </summary>
	List<TNavigationPoint> SearchRoad( Vector3 vFrom, Vector3 vTo )
	{
		TRoadSearchPoint			xStart = FindRoadPoint( vFrom );
		TRoadSearchPoint			xEnd = FindRoadPoint( vTo );

		if( xStart == null || xEnd == null )
		{
			return null;
		}

		RoadSection							xStartSection = xStart.m_xSection;
		RoadSection							xEndSection = xEnd.m_xSection;
		float								fBest = float.MaxValue;
		TSearchNode							xBest = null;
		bool								bBestForward = false;
		List<TSearchNode>					axOpen = new List<TSearchNode>();
		Dictionary<RoadIntersection, float>	xReached = new Dictionary<RoadIntersection, float>();

		// Both on one section: along it, when its direction allows.
		if( xStartSection == xEndSection && ( !xStartSection.OneWay || xEnd.m_fOffset >= xStart.m_fOffset ) )
		{
			fBest = Mathf.Abs( xEnd.m_fOffset - xStart.m_fOffset );
		}

		// Leave the start section at its last point, or at its first unless one-way (standing on
		// the first point always reaches it).
		Push( axOpen, xReached, null, xStartSection, xStartSection.Intersection1, Length( xStartSection ) - xStart.m_fOffset, xStart, xEnd );

		if( !xStartSection.OneWay || xStart.m_fOffset <= 0f )
		{
			Push( axOpen, xReached, null, xStartSection, xStartSection.Intersection0, xStart.m_fOffset, xStart, xEnd );
		}

		while( axOpen.Count > 0 )
		{
			int			iNext = 0;

			for( int i = 1; i < axOpen.Count; i++ )
			{
				if( axOpen[ i ].CompareTo( axOpen[ iNext ] ) < 0 )
				{
					iNext = i;
				}
			}

			TSearchNode			x = axOpen[ iNext ];

			axOpen.RemoveAt( iNext );

			if( x.m_fDistance >= fBest || x.m_fDistance > xReached[ x.m_xIntersection ] )
			{
				continue;
			}

			foreach( RoadSection xSection in x.m_xIntersection.RoadSections )
			{
				// Forward enters at Intersection0 and leaves at Intersection1, backward the other way.
				for( int iDir = 0; iDir < 2; iDir++ )
				{
					bool			bForward = iDir == 0;

					if( ( bForward ? xSection.Intersection0 : xSection.Intersection1 ) != x.m_xIntersection )
					{
						continue;
					}

					if( xSection == xEndSection )
					{
						float			fRest = bForward ? xEnd.m_fOffset : Length( xSection ) - xEnd.m_fOffset;

						if( ( bForward || !xSection.OneWay || fRest <= 0f ) && x.m_fDistance + fRest < fBest )
						{
							fBest = x.m_fDistance + fRest;
							xBest = x;
							bBestForward = bForward;
						}
					}

					if( ( bForward || !xSection.OneWay ) && !x.m_axVisitedSection.Contains( xSection ) )
					{
						Push( axOpen, xReached, x, xSection, bForward ? xSection.Intersection1 : xSection.Intersection0, x.m_fDistance + Length( xSection ), xStart, xEnd );
					}
				}
			}
		}

		if( fBest == float.MaxValue )
		{
			return null;
		}

		List<TNavigationPoint>		axPath = new List<TNavigationPoint>();

		if( xBest == null )
		{
			AddPoints( axPath, xStartSection, xStart.m_iIndex, xEnd.m_iIndex );
			return axPath;
		}

		// Start section to the intersection it was left at, then every section in the direction it
		// was entered, then the end section up to the end point.
		AddPoints( axPath, xStartSection, xStart.m_iIndex, xStartSection.Intersection1 == xBest.m_axVisitedIntersection[ 0 ] ? LastIndex( xStartSection ) : 0 );

		for( int i = 1; i < xBest.m_axVisitedSection.Count; i++ )
		{
			RoadSection			xSection = xBest.m_axVisitedSection[ i ];
			bool				bForward = xSection.Intersection0 == xBest.m_axVisitedIntersection[ i - 1 ];

			AddPoints( axPath, xSection, bForward ? 0 : LastIndex( xSection ), bForward ? LastIndex( xSection ) : 0 );
		}

		AddPoints( axPath, xEndSection, bBestForward ? 0 : LastIndex( xEndSection ), xEnd.m_iIndex );

		return axPath;
	}

	//----------------------------------------------------------
	static void Push( List<TSearchNode> axOpen, Dictionary<RoadIntersection, float> xReached, TSearchNode xFrom, RoadSection xSection, RoadIntersection xIntersection, float fDistance, TRoadSearchPoint xStart, TRoadSearchPoint xEnd )
	{
		float			fReached;

		if( xIntersection == null || ( xReached.TryGetValue( xIntersection, out fReached ) && fReached <= fDistance ) )
		{
			return;
		}

		xReached[ xIntersection ] = fDistance;

		TSearchNode		xNode = new TSearchNode( xSection, xIntersection, xFrom != null ? xFrom.m_axVisitedSection : null, xFrom != null ? xFrom.m_axVisitedIntersection : null, fDistance, xStart, xEnd );

		xNode.m_axVisitedSection.Add( xSection );
		xNode.m_axVisitedIntersection.Add( xIntersection );
		axOpen.Add( xNode );
	}

	//----------------------------------------------------------
	/// <summary>
	/// The road point nearest to vPos on the ground plane; null when there are no road points.
	/// </summary>
	TRoadSearchPoint FindRoadPoint( Vector3 vPos )
	{
		TRoadSearchPoint		xBest = null;
		float					fBest = float.MaxValue;

		foreach( RoadSection xSection in GetComponentsInChildren<RoadSection>() )
		{
			RoadPoint[]			axPoint = Points( xSection );

			for( int i = 0; i < axPoint.Length; i++ )
			{
				float			f = Flat( axPoint[ i ].transform.position - vPos ).magnitude;

				if( f < fBest )
				{
					fBest = f;
					xBest = new TRoadSearchPoint();
					xBest.m_vPosition = axPoint[ i ].transform.position;
					xBest.m_xSection = xSection;
					xBest.m_iIndex = i;
					xBest.m_fOffset = Offset( xSection, i );
				}
			}
		}

		return xBest;
	}

	//----------------------------------------------------------
	static RoadPoint[] Points( RoadSection xSection )
	{
		if( xSection.m_axRoadPoint != null && xSection.m_axRoadPoint.Length > 0 )
		{
			return xSection.m_axRoadPoint;
		}

		return xSection.GetComponentsInChildren<RoadPoint>();
	}

	static int LastIndex( RoadSection xSection )
	{
		return Points( xSection ).Length - 1;
	}

	/// <summary>
	/// Distance along the section from its first point to point iIndex.
	/// </summary>
	static float Offset( RoadSection xSection, int iIndex )
	{
		RoadPoint[]		axPoint = Points( xSection );
		float			f = 0f;

		for( int i = 1; i <= iIndex && i < axPoint.Length; i++ )
		{
			f += ( axPoint[ i ].transform.position - axPoint[ i - 1 ].transform.position ).magnitude;
		}

		return f;
	}

	static float Length( RoadSection xSection )
	{
		return Offset( xSection, LastIndex( xSection ) );
	}

	/// <summary>
	/// Appends the section's points from iFrom to iTo, either way round.
	/// </summary>
	static void AddPoints( List<TNavigationPoint> axPath, RoadSection xSection, int iFrom, int iTo )
	{
		RoadPoint[]		axPoint = Points( xSection );
		int				iStep = iTo >= iFrom ? 1 : -1;

		for( int i = iFrom; i >= 0 && i < axPoint.Length; i += iStep )
		{
			AddPoint( axPath, new TNavigationPoint( axPoint[ i ].transform.position, xSection.SpeedLimit ) );

			if( i == iTo )
			{
				break;
			}
		}
	}

	/// <summary>
	/// Adds a point unless it repeats the last one (sections meet at a shared point).
	/// </summary>
	static void AddPoint( List<TNavigationPoint> axPath, TNavigationPoint x )
	{
		if( axPath.Count == 0 || ( axPath[ axPath.Count - 1 ].m_vPosition - x.m_vPosition ).magnitude > 0.01f )
		{
			axPath.Add( x );
		}
	}

	static void AddLine( List<TNavigationPiece> axPiece, Vector2 v0, Vector2 v1 )
	{
		if( ( v1 - v0 ).magnitude > 0.001f )
		{
			axPiece.Add( new TNavigationLine( v0, v1 ) );
		}
	}

	static Vector3 Flat( Vector3 v )
	{
		return new Vector3( v.x, 0f, v.z );
	}
}
