using UnityEngine;

/// <summary>
/// A single stand layout for one Plane and FlightType, holding the action areas that serve a
/// flight.
/// </summary>
public class AirportGateSetup : MonoBehaviourLink
{
	private void Start()
	{
		TSaveLoadManager.Register<AirportGateSetup>(this);
	}

	public void Reset()
	{
		ActionArea[] axActionArea = m_axActionArea;
		for (int i = 0; i < axActionArea.Length; i++)
		{
			axActionArea[i].UnassignFlight();
		}
	}

	public void Initialize()
	{
		// The sky bridge is searched under the parent gate, not under this setup. A setup restored
		// by LoadData is already initialized, and only gets its parent gate after loading.
		this.m_xSkyBridge = base.transform.parent.GetComponentInChildren<SkyBridge>();
		if (this.initialized)
		{
			return;
		}
		this.initialized = true;
		this.m_axActionArea = base.GetComponentsInChildren<ActionArea>();
		Reset();
	}

	public void LoadData(AirportGateSetupData airportGateSetupData)
	{
		// Loading marks the setup initialized so the deferred Initialize does not reset its
		// restored action areas.
		m_xLinkId.m_sId = airportGateSetupData.guid;
		m_axActionArea = base.GetComponentsInChildren<ActionArea>();
		this.initialized = true;
	}

	public new AirportGateSetupData GetSaveData()
	{
		return new AirportGateSetupData
		{
			version = 0,
			sourceGuid = m_sSourceGuid,
			guid = m_xLinkId.m_sId,
			gateGuid = m_sAirportGateGuid
		};
	}

	public Transform PlanePosition;

	[HideInInspector]
	public ActionArea[] m_axActionArea;

	public Plane Plane;

	public EFlightType FlightType;

	[HideInInspector]
	public AirportGate m_xGate;

	[HideInInspector]
	public SkyBridge m_xSkyBridge;

	[HideInInspector]
	public string m_sSourceGuid;

	[HideInInspector]
	public string m_sAirportGateGuid;

	private bool initialized;
}
