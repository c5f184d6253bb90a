/*
 * Builds and runs each game day's flight schedule. CreateFlights clears the old day, then fills
 * every enabled gate with linked arrival/departure pairs. Each pair uses a hidden copy of a plane
 * template and is spaced by gate and idle times. It then marks a level-dependent number of pairs
 * as user-handled. Three lists are shared: m_axFlight holds every flight, and m_axAvailableFlight
 * and m_axUserFlight are subsets of it. UpdateFrame expires and removes flights from all three.
 * Start must fill the gate, airstrip and agency arrays before any flight is made, and a save
 * restores through LoadData, then LinkData.
 */
using System;
using System.Collections.Generic;
using Rewired;
using UnityEngine;

public class FlightManager : MonoBehaviour
{
    /// <summary>
    /// Set in the constructor, so it points to the most recently constructed instance.
    /// </summary>
    public static FlightManager me;
    public TaskArea AreaRemoveFromGate;
    public Plane[] Planes;
    public GameObject GateRoot;
    public GameObject AirstripPartRoot;
    public GameObject AgencyRoot;
    [HideInInspector] public AirportGate[] m_axGate;
    [HideInInspector] public AirstripPart[] m_axAirstripPart;
    [HideInInspector] public Agency[] m_axAgency;
    [HideInInspector] public ActionArea[] m_axActionArea;
    /// <summary>
    /// Plane instances made by CreatePlane or restored by LinkData, not the templates in Planes.
    /// </summary>
    [HideInInspector] public List<Plane> m_axPlane = new List<Plane>();
    /// <summary>
    /// Every live flight, including those at gates the player's level has not unlocked.
    /// </summary>
    [HideInInspector] public List<TFlight> m_axFlight = new List<TFlight>();
    /// <summary>
    /// Flights flagged m_bUserHandled, kept sorted by time so each arrival and its departure both
    /// appear.
    /// </summary>
    [HideInInspector] public List<TFlight> m_axUserFlight = new List<TFlight>();
    /// <summary>
    /// Flights at gates whose RequiredPlayerLevel is at or below the current level, sorted by time.
    /// </summary>
    [HideInInspector] public List<TFlight> m_axAvailableFlight = new List<TFlight>();
    /// <summary>
    /// Reset to zero by UpdateDay and carried through GetSaveData and LoadData.
    /// </summary>
    public int m_iUserActiveTask;

    public FlightManager()
    {
        me = this;
    }

    /// <summary>
    /// Steps at levels 3, 5, 7 and 9: level 5 passes the &gt;2 and &gt;4 tests but not &gt;6,
    /// giving 6. CreateFlights reads the result two flights at a time, so 6 means three
    /// arrival/departure pairs.
    /// </summary>
    public static int GetFlightCountForLevel(int level)
    {
        int flights = 2;

        if (level > 2)
        {
            flights = 4;
        }

        if (level > 4)
        {
            flights = 6;
        }

        if (level > 6)
        {
            flights = 8;
        }

        if (level > 8)
        {
            flights = 12;
        }

        return flights;
    }
    
    /// <summary>
    /// Keeps airstrips whose Type matches the direction and whose size flag matches the plane size,
    /// then picks one at random. It returns null when none match, which CreateFlights uses to skip
    /// sizes with no runway.
    /// </summary>
    public AirstripPart FindAirstrip(EPlaneSize eSize, EFlightDirection eType)
    {
        List<AirstripPart> axAirstrip = new List<AirstripPart>();
        foreach (AirstripPart xAirstrip in m_axAirstripPart)
        {
            if (xAirstrip.Type != eType)
            {
                continue;
            }

            if ((xAirstrip.PlaneSizeSmall && eSize == EPlaneSize.Small) ||
                (xAirstrip.PlaneSizeMedium && eSize == EPlaneSize.Medium) ||
                (xAirstrip.PlaneSizeBig && eSize == EPlaneSize.Big) ||
                (xAirstrip.PlaneSizeLarge && eSize == EPlaneSize.Large))
            {
                axAirstrip.Add(xAirstrip);
            }
        }
        
        if (axAirstrip.Count == 0)
        {
            return null;
        }

        // The int Range excludes its upper bound, so the index is always within the list.
        return axAirstrip[UnityEngine.Random.Range(0, axAirstrip.Count)];
    }

    /// <summary>
    /// Only Passengers maps to passenger planes; every other flight type asks for a cargo-capable
    /// template of that exact size.
    /// </summary>
    public Plane FindPlane(EPlaneSize eSize, EFlightType eType)
    {
        List<Plane> axPlane = new List<Plane>();

        EPlaneType ePlaneType = eType == EFlightType.Passengers ? EPlaneType.Passengers : EPlaneType.Cargo;
        
        foreach (Plane xPlane in Planes)
        {
            if (xPlane.PlaneSize == eSize)
            {
                if ((ePlaneType == EPlaneType.Passengers && xPlane.Passengers) ||
                    (ePlaneType == EPlaneType.Cargo && xPlane.Cargo))
                {
                    axPlane.Add(xPlane);
                }
            }
        }
        
        if (axPlane.Count == 0)
        {
            return null;
        }

        return axPlane[UnityEngine.Random.Range(0, axPlane.Count)];
    }

    /// <summary>
    /// Gathers setups from all gates whose Plane is this exact object, so it must be given a
    /// template, not an instance.
    /// </summary>
    public AirportGateSetup FindGate(Plane xPlane)
    {
        List<AirportGateSetup> axGateSetup = new List<AirportGateSetup>();
        foreach (AirportGate xGate in m_axGate)
        {
            foreach (AirportGateSetup xGateSetup in xGate.m_axGateSetup)
            {
                if (xGateSetup.Plane == xPlane)
                {
                    axGateSetup.Add(xGateSetup);
                }
            }
        }
        
        if (axGateSetup.Count == 0)
        {
            return null;
        }

        return axGateSetup[UnityEngine.Random.Range(0, axGateSetup.Count)];
    }
    
    /// <summary>
    /// Clones a template, records the template's id as the source when the template has none of its
    /// own, and gives the clone a fresh random id of the same type. It then registers the clone for
    /// saving and tracks it in m_axPlane so Clear can delete it.
    /// </summary>
    public Plane CreatePlane(Plane xPlane)
    {
        GameObject xObject = (GameObject) Instantiate(xPlane.gameObject);
        Plane xInstance = xObject.GetComponent<Plane>();
        if (string.IsNullOrEmpty(xPlane.m_sSourceGuid))
        {
            xInstance.m_sSourceGuid = xPlane.m_xLinkId.m_sId;
        }
        xInstance.m_xLinkId = TLinkId.CreateRandomTLinkId(xPlane.m_xLinkId.m_sType);
        TSaveLoadManager.Register(xInstance);
        m_axPlane.Add(xInstance);
        return xInstance;
    }

    public void DeletePlane(Plane xPlane)
    {
        TSaveLoadManager.Unregister(xPlane);
        if (xPlane.m_xAIVehicle != null)
        {
            TSaveLoadManager.Unregister(xPlane.m_xAIVehicle);
        }
        Destroy(xPlane);
    }
    
    /// <summary>
    /// Returns null without a gate setup, a plane, or an airstrip for this plane size and
    /// direction. Otherwise it hides the plane and builds a registered flight that is added only to
    /// m_axFlight.
    /// </summary>
    public TFlight CreateFlight(AirportGateSetup xGateSetup, Agency xAgency, Plane xPlane, EFlightDirection eFlightType)
    {
        if (xGateSetup == null ||
            xPlane == null)
        {
            return null;
        }

        AirstripPart xAirstrip = FindAirstrip(xPlane.PlaneSize, eFlightType);
        if (xAirstrip == null)
        {
            return null;
        }

        Vector3 v3Airstrip = xAirstrip.transform.position;
        Vector3 v3Position = xGateSetup.PlanePosition.transform.position;
        
        xPlane.gameObject.SetActive(false);
        
        TFlight xFlight = new TFlight();
        xFlight.m_xLinkId = TLinkId.CreateRandomTLinkId(xFlight.m_xLinkId.m_sType);
        xFlight.Setup(xAgency, xGateSetup, xAirstrip, xPlane);
        TSaveLoadManager.Register(xFlight);
        m_axFlight.Add(xFlight);
        return xFlight;
    }

    /// <summary>
    /// Always makes an arrival with a random agency. The gate is looked up by the template, because
    /// the new instance appears in no gate setup.
    /// </summary>
    public TFlight CreateFlight(EPlaneSize ePlaneSize, EFlightType eType = EFlightType.Passengers)
    {
        Plane xPlane = FindPlane(ePlaneSize, eType);
        Agency xAgency = m_axAgency[UnityEngine.Random.Range(0, m_axAgency.Length)];
        Plane xPlaneInstance = CreatePlane(xPlane);
        AirportGateSetup xGateSetup = FindGate(xPlane);
        return CreateFlight(xGateSetup, xAgency, xPlaneInstance, EFlightDirection.Arrival);
    }

    /// <summary>
    /// Times are minutes after midnight. Range(360, 480) gives 360 to 479, and rounding down to 15
    /// gives 6:00 to 7:45. New pairs start until 20:00 (1200).
    /// </summary>
    public void CreateFlights()
    {
        Clear();
        List<TFlight> axUser = new List<TFlight>();
        foreach (AirportGate xGate in m_axGate)
        {
            if (xGate.Agency == null ||
                xGate.Agency.Length == 0 ||
                xGate.Enable == false)
            {
                continue;
            }

            int iStartTime = (UnityEngine.Random.Range(360, 480) / 15) * 15;
            while (iStartTime < 1200)
            {
                AirportGateSetup xGateSetup = xGate.m_axGateSetup[UnityEngine.Random.Range(0, xGate.m_axGateSetup.Length)];
                Plane xPlane = xGateSetup.Plane;
                EFlightType xFlightType = xGateSetup.FlightType;

                Agency xAgency = xGate.Agency[UnityEngine.Random.Range(0, xGate.Agency.Length)];
                  
                // A plane size with no airstrip for landing or take-off gets no flight here.
                if (xPlane == null ||
                    xAgency == null ||
                    FindAirstrip(xPlane.PlaneSize, EFlightDirection.Arrival) == null ||
                    FindAirstrip(xPlane.PlaneSize, EFlightDirection.Departure) == null)
                {
                    // Moves the slot on 15 minutes so the loop still advances toward 1200.
                    iStartTime = iStartTime + 15;
                    continue;
                }

                Plane xPlaneInstance1 = CreatePlane(xPlane);
                xPlaneInstance1.gameObject.SetActive(false);		
                
                if (xGateSetup == null)
                {
                    continue;
                }

                // A start of 405 becomes 6:45 on the current game day.
                DateTime xDate = MainGame.me.Game.Time;
                TFlight xFlight = CreateFlight(xGateSetup, xAgency, xPlaneInstance1, EFlightDirection.Arrival);
                xFlight.m_eType = xFlightType;
                xFlight.m_xTime = new DateTime(xDate.Year, xDate.Month, xDate.Day, iStartTime/60, iStartTime % 60, 0);
                xPlaneInstance1.SetupTexture(xFlight);
                xPlaneInstance1.currentFlight = xFlight;
                // The departure reuses the arrival's plane instance and gate and takes its name,
                // so the pair reads as one flight number.
                TFlight xFlight2 = CreateFlight(xGateSetup, xAgency, xPlaneInstance1, EFlightDirection.Departure);
                xFlight2.m_sName = xFlight.m_sName;
                xPlaneInstance1.gameObject.name = xPlaneInstance1.Name + " " + xFlight2.m_sName;
                
                // The cast binds before the division, so a random 47.3 becomes 47, then 45.
                int iGateDuration = ((int) UnityEngine.Random.Range(xGate.FlightGateDuration.x, xGate.FlightGateDuration.y) / 15) * 15;
                xFlight2.m_eType = xFlightType;
                xFlight2.m_xTime = xFlight.m_xTime.AddMinutes(iGateDuration);
                
                // The next slot follows this pair's gate time plus a 15-minute-rounded idle time,
                // e.g. 405 + 45 + 30 = 480.
                iStartTime = iStartTime + (int) iGateDuration +
                             ((int) UnityEngine.Random.Range(xGate.GateIdleTime.x, xGate.GateIdleTime.y) / 15) * 15;
                
                
                // The two-way link lets user selection and deletion reach the partner from either
                // flight.
                xFlight.m_xOtherFlight = xFlight2;
                xFlight2.m_xOtherFlight = xFlight;
                
                // Locked gates still fly their flights, but these cannot be chosen by the user.
                if (xGate.RequiredPlayerLevel <= MainGame.me.Game.Level)
                {
                    m_axAvailableFlight.Add(xFlight);
                    m_axAvailableFlight.Add(xFlight2);
                    axUser.Add(xFlight);
                    axUser.Add(xFlight2);
                }

                continue;
            }
        }

        // With no flights at all, the user list stays empty from Clear.
        if (m_axFlight.Count == 0)
        {
            return;
        }

        m_axAvailableFlight.Sort((TFlight a, TFlight b) => { return a.m_xTime.CompareTo(b.m_xTime); });
        m_axFlight.Sort((TFlight a, TFlight b) => { return a.m_xTime.CompareTo(b.m_xTime); } );
        
        if (m_axAvailableFlight.Count == 0)
        {
            return;
        }

        int flightCount = GetFlightCountForLevel(MainGame.me.Game.Level);
        
        // Each pass takes one random candidate and its partner, so level 5 (6) yields six user
        // flights. Both are removed from the candidates, so no pair is chosen twice. The pick may
        // be a departure, which is why the list is sorted afterwards.
        for (int i = 0; i < flightCount; i += 2)
        {
            if (axUser.Count > 0)
            {
                int iUserFlight = UnityEngine.Random.Range(0, axUser.Count);
                TFlight xUserFlight = axUser[iUserFlight];
                xUserFlight.m_bUserHandled = true;
                xUserFlight.m_xOtherFlight.m_bUserHandled = true;
                m_axUserFlight.Add(xUserFlight);
                m_axUserFlight.Add(xUserFlight.m_xOtherFlight);
                axUser.Remove(xUserFlight);
                axUser.Remove(xUserFlight.m_xOtherFlight);
            }
            else
            {
                Debug.LogError("We're out of user flights!", this);
            }
        }
        
        m_axUserFlight.Sort((TFlight a, TFlight b) => { return a.m_xTime.CompareTo(b.m_xTime); });
    }
    
    
    /// <summary>
    /// Resets every gate setup before rebuilding the schedule, then refreshes the flight list form
    /// and zeroes the task counter.
    /// </summary>
    public void UpdateDay()
    {
        foreach (AirportGate xGate in m_axGate)
        {
            foreach (AirportGateSetup xGateSetup in xGate.m_axGateSetup)
            {
                xGateSetup.Reset();
            }
        }
		
        CreateFlights();
        FormManager.me.formFlightList.RecreateAdapter(false);
        m_iUserActiveTask = 0;
    }
    
    /// <summary>
    /// GetComponentsInChildren without includeInactive collects only active components under each
    /// root.
    /// </summary>
    private void Start()
    {
        m_axGate = GateRoot.GetComponentsInChildren<AirportGate>();
        m_axAirstripPart = AirstripPartRoot.GetComponentsInChildren<AirstripPart>();
        m_axAgency = AgencyRoot.GetComponentsInChildren<Agency>();
        TSaveLoadManager.Register(this);
    }
    
    /// <summary>
    /// Updates each flight, then flags ones that are more than two hours past their scheduled time.
    /// This applies only while their status lies strictly between InAir and Departing in the enum's
    /// declared order.
    /// </summary>
    public void UpdateFrame()
    {
        for (int iFlight = 0; iFlight < m_axFlight.Count; iFlight++)
        {
            TFlight xFlight = m_axFlight[iFlight];
            xFlight.Update();
            
            if (xFlight.m_eFlightStatus > EFlightStatus.InAir && xFlight.m_eFlightStatus < EFlightStatus.Departing)
            {
                float fTimePassed = (float) (MainGame.me.Game.Time - xFlight.m_xTime).TotalMinutes;
                if (fTimePassed > 120f)	// Two hours after expected departure or arrival
                {
                    xFlight.SetForDelete();
                }
            }
            
            if (xFlight.m_ePlaneState == EPlaneState.Delete)
            {
                xFlight.Delete();
                // Stepping the index back keeps the element that shifts into this slot from being
                // skipped.
                m_axFlight.RemoveAt(iFlight--);
                FormManager.me.formFlightList.RecreateAdapter(true);
                if (m_axAvailableFlight.Contains(xFlight))
                {
                    m_axAvailableFlight.Remove(xFlight);
                }
                // The task form is refreshed only when a user-handled flight goes.
                if (m_axUserFlight.Contains(xFlight))
                {
                    m_axUserFlight.Remove(xFlight);
                    FormManager.me.formTaskFlightList.Refresh("Flights");
                }

            }
        }
    }

    /// <summary>
    /// The whole schedule freezes while MainGame waits for the next task.
    /// </summary>
    private void Update()
    {
        if (!MainGame.me.m_bWaitUntilNextTask)
        {
            UpdateFrame();
        }
    }
    
    /// <summary>
    /// Deletes every flight before emptying the lists, then deletes each tracked plane. The null
    /// test also passes over planes Unity has already destroyed.
    /// </summary>
    public void Clear()
    {
        foreach (TFlight xTFlight in m_axFlight)
        {
            xTFlight.Delete();
        }

        m_axFlight.Clear();
        m_axUserFlight.Clear();
        m_axAvailableFlight.Clear();

        foreach (Plane p in m_axPlane)
        {
            if (p == null)
            {
                continue;
            }
            
            p.Delete();
        }
        
        m_axPlane.Clear();
    }

    public void ShowFlights()
    {
        FormManager.me.formList.Show(new TListAdapterFlight("Flights", m_axUserFlight), null, null);
    }


    /// <summary>
    /// Only the counter is restored here; the lists need the loaded objects, so LinkData fills them
    /// later.
    /// </summary>
    public void LoadData(FlightManagerData flightManagerData)
    {
        m_iUserActiveTask = flightManagerData.userActiveTaskCount;
    }

    /// <summary>
    /// Looks up each saved id in the game state and logs and skips ids that are missing. It
    /// rebuilds the user list from each flight's m_bUserHandled flag and the available list from
    /// its gate's level requirement at the current level. m_axFlight keeps the saved order.
    /// </summary>
    public void LinkData(TGameState gameState, FlightManagerData flightManagerData)
    {
        m_axPlane.Clear();
        if (flightManagerData.planeDataGuids != null)
        {
            for (int iPlane = 0; iPlane < flightManagerData.planeDataGuids.Count; iPlane++)
            {
                Plane xPlane = gameState.GetItemForGuid<Plane>(flightManagerData.planeDataGuids[iPlane], null);
                if (xPlane != null)
                {
                    m_axPlane.Add(xPlane);
                }
                else
                {
                    Debug.LogError("Could not find Plane (" + flightManagerData.planeDataGuids[iPlane] + ")");
                }
            }
        }
        
        m_axFlight.Clear();
        m_axUserFlight.Clear();
        m_axAvailableFlight.Clear();
        if (flightManagerData.flightDataGuids != null)
        {
            for (int iFlight = 0; iFlight < flightManagerData.flightDataGuids.Count; iFlight++)
            {
                TFlight xFlight = gameState.GetItemForGuid<TFlight>(flightManagerData.flightDataGuids[iFlight], null);
                if (xFlight != null)
                {
                    m_axFlight.Add(xFlight);

                    if (xFlight.m_bUserHandled)
                    {
                        m_axUserFlight.Add(xFlight);
                    }
                    
                    if (xFlight.m_xGateSetup.m_xGate.RequiredPlayerLevel <= MainGame.me.Game.Level)
                    {
                        m_axAvailableFlight.Add(xFlight);
                    }
                }
                else
                {
                    Debug.LogError("Could not find TFlight (" + flightManagerData.flightDataGuids[iFlight] + ")");
                }
            }
        }        
        
        m_axAvailableFlight.Sort((TFlight a, TFlight b) => { return a.m_xTime.CompareTo(b.m_xTime); });
        m_axUserFlight.Sort((TFlight a, TFlight b) => { return a.m_xTime.CompareTo(b.m_xTime); });
    }

    /// <summary>
    /// Stores only plane and flight ids in list order, plus the task counter. The user and
    /// available lists are left out because LinkData derives them again.
    /// </summary>
    public FlightManagerData GetSaveData()
    {
        FlightManagerData xData = new FlightManagerData
        {
            version = 0,
            planeDataGuids = new List<string>()
        };
        for (int iPlane = 0; iPlane < m_axPlane.Count; iPlane++)
        {
            Plane xPlane = m_axPlane[iPlane];
            xData.planeDataGuids.Add(xPlane.m_xLinkId.m_sId);
        }
        xData.flightDataGuids = new List<string>();
        for (int iFlight = 0; iFlight < m_axFlight.Count; iFlight++)
        {
            TFlight xFlight = m_axFlight[iFlight];
            xData.flightDataGuids.Add(xFlight.m_xLinkId.m_sId);
        }
        xData.userActiveTaskCount = m_iUserActiveTask;
        return xData;
    }
}
