using UnityEngine;

/// <summary>
/// A control of a vehicle the driver or the AI moves (a lift, a loader arm...). ActionInput names
/// the input axis that drives it (None: not operated by input) and ActionImage1/2 are its negative
/// and positive pole icons on the switchboard. Subclasses say how the switch moves.
/// </summary>
public abstract class VehicleSwitch : MonoBehaviourLink
{
	public ESwitchActionInput		ActionInput;
	public Texture2D				ActionImage1;
	public Texture2D				ActionImage2;

	/// <summary>
	/// Link id of the switch this one was copied from; empty on an original.
	/// </summary>
	[HideInInspector]
	public string					m_sSourceGuid;

	[HideInInspector]
	public Vehicle					m_xVehicle;

	//----------------------------------------------------------
	protected void Awake()
	{
		m_xVehicle = GetComponentInParent<Vehicle>();
	}

	//----------------------------------------------------------
	/// <summary>
	/// Moves the switch back into its neutral position.
	/// </summary>
	public abstract void Reset();

	public abstract float GetValue();

	public abstract bool isInNeutral();

	/// <summary>
	/// bControl true moves the switch to fValue under AI control.
	/// </summary>
	public abstract void AIControl( bool bControl, float fValue );

	/// <summary>
	/// A switchboard button is held (bUIPressed), moving the switch down or up (bDown).
	/// </summary>
	public abstract void UIControl( bool bUIPressed, bool bDown );

	//----------------------------------------------------------
	/// <summary>
	/// Subclasses call this first so the ids are restored before their own data.
	/// </summary>
	public virtual void LoadData( VehicleSwitchData vehicleSwitchData )
	{
		m_xLinkId.m_sId = vehicleSwitchData.guid;
		m_sSourceGuid = vehicleSwitchData.sourceGuid;
	}

	/// <summary>
	/// Runs after everything is loaded, so the vehicle can be found by its guid.
	/// </summary>
	public virtual void LinkData( TGameState gameState, VehicleSwitchData vehicleSwitchData )
	{
		m_xVehicle = gameState.GetItemForGuid<Vehicle>( vehicleSwitchData.vehicleGuid, m_xVehicle );
	}

	/// <summary>
	/// sourceGuid is the key the vehicle matches saved switches by: the source switch's id, or
	/// this switch's own id on an original.
	/// </summary>
	public virtual VehicleSwitchData GetSaveData()
	{
		VehicleSwitchData		vehicleSwitchData = new VehicleSwitchData();

		vehicleSwitchData.version = 0;
		vehicleSwitchData.guid = m_xLinkId.m_sId;
		vehicleSwitchData.sourceGuid = string.IsNullOrEmpty( m_sSourceGuid ) ? m_xLinkId.m_sId : m_sSourceGuid;
		vehicleSwitchData.vehicleGuid = m_xVehicle != null ? m_xVehicle.m_xLinkId.m_sId : null;

		return vehicleSwitchData;
	}
}
