/*
 * Ties a building to its personnel, its orbit camera and one static slot for the active building.
 * Assigning personnel only points them at this building. Releasing frees their station and then
 * runs the overridable OnReleasePersonnel hook. Activate wakes each BuildingUpgrade child and
 * focuses the camera if one is set. The static Deactivate empties the slot, and Start registers
 * the building for saving.
 */
using UnityEngine;
using System;

[Serializable]
public class GameBuilding : MonoBehaviourLink
{
	public OrbitCamera 	OrbitCamera;
	public Parking		Parking;

	// Currently active building
    public static GameBuilding m_xActiveBuilding;
	//----------------------------------------------------------

	//----------------------------------------------------------
	//----------------------------------------------------------
	public void AssignPersonnel( TPersonnel xPersonnel )
	{
		xPersonnel.m_xGameBuilding = this;
	}

	//----------------------------------------------------------
	public void ReleasePersonnel( TPersonnel xPersonnel )
	{
		xPersonnel.ReleaseStation();
		OnReleasePersonnel( xPersonnel );
	}

	//----------------------------------------------------------
	public virtual void OnReleasePersonnel( TPersonnel xPersonnel )
	{
	}

	//-----------------------------------------------------------
    public void Activate( Transform xFocus = null )
    {
        BuildingUpgrade[] axU = GetComponentsInChildren<BuildingUpgrade>();
        foreach( BuildingUpgrade xU in axU )
        {
            xU.Activate();
        }
        if (OrbitCamera != null)
		{
			OrbitCamera.Activate(xFocus);
		}

        // Set last, so the slot only takes a building whose upgrades and camera were already
        // activated.
        m_xActiveBuilding = this;
    }
	//----------------------------------------------------------
    public static void Deactivate()
    {
        m_xActiveBuilding = null;
    }

    //------------------------------------------------------------------
	protected virtual void Start () 
	{
		TSaveLoadManager.Register<GameBuilding>( this );	
	}
}
