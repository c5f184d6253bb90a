/*
 * Models a road as a chain of child RoadPoint markers under a RoadSection. UpdateConnections
 * collects the points in hierarchy order, moves the first and last point onto any RoadIntersection
 * found near them, and adds the section to that intersection's list. Start runs in edit mode too.
 * It moves the end points onto the stored intersections again and builds cumulative lengths along
 * the chain. The gizmo methods draw the points and the polyline in the scene view.
 */
using UnityEngine;

public class RoadPoint : MonoBehaviour
{
	void OnDrawGizmos()
	{
		Gizmos.color = Color.blue;
		Gizmos.DrawWireCube( transform.position, new Vector3( 0.5f, 0.5f, 0.5f ) );
	}
}

[ExecuteInEditMode]
public class RoadSection : MonoBehaviour
{
	public float SpeedLimit;
	public bool OneWay;
	public float Offset = 2.0f;

	/// <summary>
	/// Child points in GetComponentsInChildren order, which is the order the road runs in. Index 0
	/// pairs with Intersection0 and the last index with Intersection1.
	/// </summary>
	[HideInInspector]
	public RoadPoint[] m_axRoadPoint;

	[HideInInspector]
	public float m_fLength;

	/// <summary>
	/// Distance from the first point to each point along the chain; the last entry equals
	/// m_fLength.
	/// </summary>
	[HideInInspector]
	public float[] m_afLength;

	public RoadIntersection Intersection0;
	public RoadIntersection Intersection1;

	/// <summary>
	/// Returns the first intersection within 4 units of vPos on both x and z, ignoring height. For
	/// example, an intersection at (10, 0, 10) matches a point at (13, 5, 7). Returns null when
	/// none is that close.
	/// </summary>
	RoadIntersection FindIntersection( Vector3 vPos )
	{
		RoadIntersection[]			axIntersections = FindObjectsOfType<RoadIntersection>();

		foreach( RoadIntersection x in axIntersections )
		{
			float				dx = x.transform.position.x - vPos.x;
			float				dy = x.transform.position.z - vPos.z;

			if( Mathf.Abs( dx ) > 4.0f )
			{
				continue;
			}

			if( Mathf.Abs( dy ) > 4.0f )
			{
				continue;
			}

			return x;
		}

		return null;
	}

	public void UpdateConnections()
	{
		m_axRoadPoint = GetComponentsInChildren<RoadPoint>();

		if( m_axRoadPoint == null )
		{
			return;
		}

		if( m_axRoadPoint.Length < 2 )
		{
			return;
		}

		Intersection0 = FindIntersection( m_axRoadPoint[ 0 ].transform.position );

		if( Intersection0 != null )
		{
			RoadPoint			x = m_axRoadPoint[ 0 ];

			x.transform.position = Intersection0.transform.position;

			Intersection0.RoadSections.Add( this );
		}

		Intersection1 = FindIntersection( m_axRoadPoint[ m_axRoadPoint.Length - 1 ].transform.position );

		if( Intersection1 != null )
		{
			RoadPoint			x = m_axRoadPoint[ m_axRoadPoint.Length - 1 ];

			x.transform.position = Intersection1.transform.position;

			Intersection1.RoadSections.Add( this );
		}
	}

	// Start is called before the first frame update
	public void Start()
	{
		m_axRoadPoint = GetComponentsInChildren<RoadPoint>();

		m_fLength = 0.0f;

		m_afLength = new float[ m_axRoadPoint.Length ];

		m_afLength[ 0 ] = 0.0f;


		if( m_axRoadPoint.Length > 1 )
		{
			if( Intersection0 != null )
			{
				m_axRoadPoint[ 0 ].transform.position = Intersection0.transform.position;
			}

			if( Intersection1 != null )
			{
				m_axRoadPoint[ m_axRoadPoint.Length - 1 ].transform.position = Intersection1.transform.position;
			}
		}

		for( int i = 1; i < m_axRoadPoint.Length; i++ )
		{
			// Running total: points at (0,0,0), (3,0,4) and (3,0,10) give 0, 5 and 11.
			m_fLength += ( m_axRoadPoint[ i - 1 ].transform.position - m_axRoadPoint[ i ].transform.position ).magnitude;

			m_afLength[ i ] = m_fLength;
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;

		Gizmos.DrawSphere( transform.position, 0.5f );

		Gizmos.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );

		RoadPoint[]			axPoint = GetComponentsInChildren<RoadPoint>();

		for( int i = 1; i < axPoint.Length; i++ )
		{
			Gizmos.DrawLine( axPoint[ i - 1 ].transform.position, axPoint[ i ].transform.position );
		} 
	}
}
