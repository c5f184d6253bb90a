/*
 * Manages a pool of AI-driven vehicles tied to one Parking lot. CreateVehicleType spawns vehicles
 * on demand into free spaces, and VehicleFind returns the nearest parked vehicle of a task type.
 * Once a day, ParkAllVehicles sends vehicles that are not parked back to a parking space, or
 * immobilizes them if no space is found. A vehicle that was created but found no space is held per
 * task type in pendingVehicles and reused on the next request for that type. The vehicle list is
 * saved as guids and resolved back through the game state in LinkData.
 */
using UnityEngine;
using System.Collections.Generic;

public class AICompany : Initialize
{
    public Parking  Parking;
    public bool     Extended;
    [SerializeField]
    private AICompany returnCompany;
    public AICompany ReturnCompany { get { return returnCompany; } }
    /// <summary>
    /// True only when a Parking is set and its usage is AIReturn; Start uses this to check that the
    /// return company is configured correctly.
    /// </summary>
    public bool IsAIReturn()
    {
        if(Parking != null && Parking.Usage == EParkingUsage.AIReturn)
        {
            return true;
        }
        return false;
    }

    [HideInInspector]
    public List<Vehicle>                m_axVehicle = new List<Vehicle>();    
    /// <summary>
    /// Holds at most one vehicle per task type that was created but found no free space. It stays
    /// inactive and outside m_axVehicle until a later CreateVehicleType for the same type places
    /// it.
    /// </summary>
    private Dictionary<ETaskType, Vehicle>  pendingVehicles = new Dictionary<ETaskType, Vehicle>();

    void Start()
    {
        TSaveLoadManager.Register(this);

        // A return company must own an AI-return lot, and an AI-usage lot needs a return company,
        // because ParkAllVehicles sends this lot's vehicles there.
        if(returnCompany != null && !returnCompany.IsAIReturn())
        {
            Debug.LogError("AICompany has return company that does not accept AI Vehicles!", this);
        }
        else if(Parking != null && Parking.Usage == EParkingUsage.AI && returnCompany == null)
        {
            Debug.LogError("AICompany does not have return company!", this);
        }
    }

    public override void PostStart()
    {
        // Starts with an empty list; saved vehicles are added back by LinkData.
        m_axVehicle.Clear();
    }

    private void ParkAllVehicles()
    {
        foreach (Vehicle xVehicle in m_axVehicle)
        {
            if(xVehicle.m_xGameVehicle.m_eStatus == EVehicleStatus.Parked)
            {
                continue;
            }

            ParkingSpace xParkingSpace = null;
            if (Parking != null)
            {
                // Vehicles from an AI-usage lot go back to the return company's lot; with no
                // return company, no space is found and the vehicle is immobilized below.
                if(Parking.Usage == EParkingUsage.AI)
                {
                    if(returnCompany != null)
                    {
                        xParkingSpace = returnCompany.FindParkingSpace(xVehicle.m_xGameVehicle.VehicleSize, EParkingUsage.AIReturn);
                    }
                } 
                else
                {
                    // Otherwise this company's own lot is searched, which can only yield a space
                    // when that lot itself has AIReturn usage.
                    xParkingSpace = FindParkingSpace(xVehicle.m_xGameVehicle.VehicleSize, EParkingUsage.AIReturn);
                }
            }

            if(xParkingSpace == null)
            {
                // The vehicle stays in m_axVehicle but does not move.
                xVehicle.Immobilize(true);
                continue;
            }

            xVehicle.EnableAI(true);
            xParkingSpace.Park(xVehicle.m_xGameVehicle);
        }
    }

    public TVehicle VehicleFind(Vector3 vPos, ETaskType eType)
    {
        // fBest starts at 0, but the xClosest == null test lets the first match win before any
        // distance comparison.
        TVehicle xClosest = null;
        float fBest = 0.0f;

        foreach (Vehicle xVehicle in m_axVehicle)
        {
            // Only parked vehicles
            if(xVehicle.m_xGameVehicle.m_eStatus != EVehicleStatus.Parked)
            {
                continue;
            }

            // Only wanted vehicle type
            if(xVehicle.m_xGameVehicle.TaskType != eType)
            {
                continue;
            }

            float fDistance = (xVehicle.transform.position - vPos).magnitude;
            if (xClosest == null || fDistance < fBest)
            {
                fBest = fDistance;
                xClosest = xVehicle.m_xGameVehicle;
            }
        }

        return xClosest;
    }

    /// <summary>
    /// Expects Parking to be set. Spaces are searched in list order in two passes: first for an
    /// exact size match, then for any larger size by enum order. For example, a Medium request with
    /// free spaces [Large, Medium] returns the Medium space, and [Large] alone returns the Large
    /// one.
    /// </summary>
    public ParkingSpace FindParkingSpace(EVehicleSize eSize, EParkingUsage eUsage)
    {
        if (!Parking.Enable)
        {
            return null;
        }

        if(Parking.Usage != eUsage)
        {
            return null;
        }

        foreach (ParkingSpace xParkingSpace in Parking.m_axParkingSpace)
        {
            if (xParkingSpace.isFree() && xParkingSpace.Size == eSize)
            {
                return xParkingSpace;
            }
        }

		foreach (ParkingSpace xParkingSpace in Parking.m_axParkingSpace)
		{
			if (xParkingSpace.isFree() && (int)xParkingSpace.Size > (int)eSize)
			{
				return xParkingSpace;
			}
		}

		return null;
    }

    public TVehicle CreateVehicleType(ETaskType eType)
    {
        Vehicle xVehicle;
        ParkingSpace xParkingSpace;

        // A pending vehicle leaves the dictionary only when a space is found; otherwise it stays
        // pending and null is returned.
        if (pendingVehicles.ContainsKey(eType))
        {
            xVehicle = pendingVehicles[eType];

            xParkingSpace = FindParkingSpace(xVehicle.m_xGameVehicle.VehicleSize, EParkingUsage.AI);
            if (xParkingSpace != null)
            {
                pendingVehicles.Remove(eType);
            }
        }
        else
        {
            xVehicle = VehicleManager.me.CreateVehicle(eType);
            // Kept inactive until it is placed, so an unplaced vehicle is never shown.
            xVehicle.gameObject.SetActive(false);

            xParkingSpace = FindParkingSpace(xVehicle.m_xGameVehicle.VehicleSize, EParkingUsage.AI);
            if (xParkingSpace == null)
            {
                pendingVehicles.Add(eType, xVehicle);
            }
        }

        // Places the vehicle directly into the space without driving. It links the vehicle and
        // space both ways and marks it Parked, which makes it visible to VehicleFind.
        if(xParkingSpace != null)
        {
            xVehicle.gameObject.SetActive(true);
            xVehicle.m_xGameVehicle.m_xAICompany = this;
            m_axVehicle.Add(xVehicle);
            xVehicle.Immobilize(true);
            xVehicle.EnableAI(true);
            xParkingSpace.SetParkPosition(xVehicle.m_xGameVehicle);
            xVehicle.m_xGameVehicle.m_xParkingSpace = xParkingSpace;
            xVehicle.m_xGameVehicle.m_eStatus = EVehicleStatus.Parked;
            xParkingSpace.m_xParkedVehicle = xVehicle.m_xGameVehicle;
            return xVehicle.m_xGameVehicle;
        }

        return null;
    }

    public void DeleteVehicle(TVehicle xVehicle)
    {
        // Any flight task is released before the vehicle leaves the list and is deleted.
        if (xVehicle.m_xTask.m_xFlightTask != null)
        {
            xVehicle.UnassignTask();
        }

        m_axVehicle.Remove(xVehicle.m_xVehicle);
        xVehicle.Delete();
    }
    
    public void UpdateDay()
    {
        ParkAllVehicles();
    }
    public void LoadData(AICompanyData aiCompanyData)
    {
        // Only the link identity is restored here; vehicle references are resolved later in
        // LinkData.
        m_xLinkId.m_sType    = GetType().ToString();
        m_xLinkId.m_sId      = aiCompanyData.guid;
    }

    public void LinkData(TGameState gameState, AICompanyData aiCompanyData)
    {
        m_axVehicle.Clear();
        // Guids that cannot be resolved are logged and skipped, so the list may end up shorter
        // than the saved one.
        for(int i=0; i<aiCompanyData.vehicleGuids.Count; ++i)
        {
            Vehicle vehicle = gameState.GetItemForGuid<Vehicle>(aiCompanyData.vehicleGuids[i]);
            if(vehicle != null)
            {
                m_axVehicle.Add(vehicle);
            }
            else
            {
                Debug.LogError("Could not find AICompany Vehicle (" + aiCompanyData.vehicleGuids[i] + ")");
            }
        }
    }

    public AICompanyData GetSaveData()
    {
        AICompanyData aiCompanyData = new AICompanyData();
        // One guid is saved per vehicle in list order; pending vehicles are not in m_axVehicle, so
        // they are not saved.
        aiCompanyData.version       = 0;
        aiCompanyData.guid          = m_xLinkId.m_sId;
        aiCompanyData.vehicleGuids  = new List<string>();
        for(int i=0; i<m_axVehicle.Count; ++i)
        {
            aiCompanyData.vehicleGuids.Add(m_axVehicle[i].m_xLinkId.m_sId);
        }
        return aiCompanyData;
    }
}
