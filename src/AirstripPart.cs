/*
 * Section of an airstrip that reserves at most one plane at a time. A reservation succeeds only if
 * the whole strip and its opposite are free for that plane. The reserved plane is saved by id and
 * resolved back to an object in LinkData.
 */
using System;
using UnityEngine;

public class AirstripPart : MonoBehaviourLink
{
	private void Start()
	{
		TSaveLoadManager.Register<AirstripPart>(this);
		// A part tied to an intersection is moved onto it.
		if (Intersection)
		{
			base.transform.position = Intersection.transform.position;
		}
		this.m_xTaxiTransform = base.transform.FindDeepChild("Taxi");
	}

	private void OnDrawGizmos()
	{
		if (this.Type == EFlightDirection.Departure)
		{
			Gizmos.color = Color.green;
			Gizmos.DrawLine(base.transform.position, base.transform.position + base.transform.forward * 300f);
			return;
		}
		Gizmos.color = Color.red;
		Gizmos.DrawLine(base.transform.position, base.transform.position - base.transform.forward * 300f);
	}
	
	public void LoadData(AirstripPartData airstripPartData)
	{
		m_xLinkId.m_sId = airstripPartData.guid;
	}

	public void LinkData(TGameState gameState, AirstripPartData airstripPartData)
	{
		plane = gameState.GetItemForGuid<Plane>(airstripPartData.planeGuid, null);
	}

	public new AirstripPartData GetSaveData()
	{
		AirstripPartData airstripPartData = new AirstripPartData();
		airstripPartData.version = 0;
		airstripPartData.guid = m_xLinkId.m_sId;
		// With no plane reserved, planeGuid keeps its default.
		if (plane != null)
		{
			airstripPartData.planeGuid = plane.m_xLinkId.m_sId;
		}
		return airstripPartData;
	}

	public bool IsAvailable(Plane plane)
	{
		// A part already holding the same plane still counts as available.
		return this.plane == null || this.plane == plane;
	}

	public bool AssignPlane(Plane plane)
	{
		if (m_xAirstrip.IsAvailable(plane, true))
		{
			this.plane = plane;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Clears the reservation only if it belongs to the given plane.
	/// </summary>
	public void UnassignPlane(Plane plane)
	{
		if (this.plane == plane)
		{
			this.plane = null;
		}
	}

	public string Name = string.Empty;

	public bool PlaneSizeSmall;

	public bool PlaneSizeMedium = true;

	public bool PlaneSizeBig;

	public bool PlaneSizeLarge;

	[HideInInspector]
	public Transform m_xTaxiTransform;

	public EFlightDirection Type;

	public RoadIntersection Intersection;

	private Plane plane;

	[HideInInspector]
	public Airstrip m_xAirstrip;
}
