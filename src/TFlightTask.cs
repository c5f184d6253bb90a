/*
 * Holds one piece of ground work for a flight: an ordered list of TTask steps built by AddTask,
 * the vehicle doing them, and flags for its life from started to completed or canceled. Update
 * drives the step at m_iActiveTask, moves on when it reports Completed, and calls Completed after
 * the last step. Completed and Cancel update the flight's counters, change markers and forms, and
 * cascade to secondary or dependent tasks. Time methods compare game minutes with the area's work
 * window to give a status and its colour. LoadData, then LinkData, restore what GetSaveData
 * writes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TFlightTask : TLink
{
    public List<TTask>  m_axTask = new List<TTask>();
	public TChange		m_xChanged = new TChange();

    public bool m_bActive;
    public bool m_bWorking;
	public bool m_bCompleted;
	public bool m_bStarted;
    public bool m_bCanceled;
	public bool m_bInheritedVehicle;
    public bool m_bDeducedVehicle;
	public bool m_bAI;
	public bool m_bAIstarted;
    
    public DateTime m_xTimeStart;
    public DateTime m_xTimeEnd;
    public DateTime m_xTimeDone;

    public bool m_bTimeSet;
	/// <summary>
	/// Index of the step that Update drives; it equals m_axTask.Count once every step has
	/// completed.
	/// </summary>
	public int m_iActiveTask;
    /// <summary>
    /// Position in m_axTask of the main step, set by AddTask when bMain is true; it stays 0 if no
    /// step is marked main.
    /// </summary>
    public int m_iMainTask;

    public ActionArea m_xActiveArea;

    public int m_iListIndex = -1;

    public TFlight      m_xFlight;
    public ActionArea   m_xArea;
    public Vehicle      m_xVehicle;
    public SkyBridge    m_xSkyBridge;
    public ParkingSpace m_xParkingSpace;

    public TFlightTask m_xPrimaryTask;
    /// <summary>
    /// When this task completes, a secondary task that has not started is completed as
    /// unsuccessful.
    /// </summary>
    public TFlightTask m_xSecondaryTask;

    public Skidmarks    m_xVisualization;

    public int         m_iListButtons;
    public GameObject  m_xUIObject;


    public int m_iCost;

    

    public TFlightTask() : base()
	{
        // The type is fixed as FlightTask with an empty id; LoadData later overwrites both.
        m_xLinkId = new TLinkId("FlightTask", string.Empty);
	}

	public override string ToString() 
	{ 
		string sRet = "";

		// Once all steps are done, m_iActiveTask equals the count, so only the step count is
		// printed. At step 1 of 3 the text shows "[1/3] T:" followed by that step's status.
		if( m_iActiveTask >= 0 && m_iActiveTask < m_axTask.Count )
		{
            sRet = m_xArea.Task + " [" + m_iActiveTask + "/" + m_axTask.Count + "] T:" + m_axTask[ m_iActiveTask ].m_eStatus;
        }
		else
		{
            sRet = m_xArea.Task + " [" + m_axTask.Count + "] ";
		}

		
		sRet += " S:";
		
		if( m_bActive )
			sRet += "active ";
			
		if( m_bWorking )
			sRet += "working ";
			
		if( m_bCompleted )
			sRet += "completed ";
			
		if( m_bStarted )
			sRet += "started ";
			
        if( m_bCanceled )
			sRet += "canceled ";

		if( m_bAI )
			sRet += "ai ";

		return sRet;
	}

    public string GetInfoString( bool bShort = false )
    {
        ActionArea xArea = GetActiveArea();
        // With no active step this falls back to the configured area's name. Otherwise it gives
        // the work name while working, or else the active area's object name.
        if (xArea == null)
        {
            return m_xArea.name;
        }
        
		if( m_bWorking )
		{
            return GetActiveArea().WorkName;
		}
		else
		{
			return GetActiveArea().transform.name;
		}
    }

    #region Visualization

    void GetPathStart(List<TNavigationPoint> axPath, Transform xTrans)
    {
        // A transform with no children ends the path at itself; otherwise its last child is used.
        // Either way a point 1 unit ahead along forward comes first, so the path approaches from
        // the front.
        if( xTrans.childCount == 0 )
        {
            axPath.Add(new TNavigationPoint(xTrans.position + xTrans.transform.forward * 1f, 0f));
            axPath.Add(new TNavigationPoint(xTrans.position, 0f));
        }
        else
        {
            xTrans = xTrans.GetChild(xTrans.childCount - 1);
            axPath.Add(new TNavigationPoint(xTrans.position + xTrans.transform.forward * 1f, 0f));
            axPath.Add(new TNavigationPoint(xTrans.position, 0f));
        }
    }

    void GetPath(List<Vector3> axPath, List<Vector3> axPathNormal, Transform xTrans)
    {
        if (xTrans.childCount > 0)
        {
            // Children are appended from last to first, each with its up vector as the normal.
            for (int i = xTrans.childCount - 1; i >= 0; --i)
            {
                axPath.Add(xTrans.GetChild(i).position);
                axPathNormal.Add(xTrans.GetChild(i).up);
            }
        }
    }

    void GetPath2(List<Vector3> axPath, List<Vector3> axPathNormal, Transform xTrans)
    {
        if (xTrans.childCount > 0)
        {
            // Inserting each child at the front while walking from last to first keeps the
            // children in their own order, ahead of all existing points: for children c0, c1, c2
            // the list becomes c0, c1, c2, followed by the old points.
            for (int i = xTrans.childCount - 1; i >= 0; --i)
            {
                axPath.Insert(0, xTrans.GetChild(i).position);
                axPathNormal.Insert(0, xTrans.GetChild(i).up);
            }
        }
    }

    public void DeleteVisualization()
    {
        if (m_xVisualization == null)
        {
            return;
        }
        m_xVisualization.Clear();
        GameObject.Destroy(m_xVisualization.gameObject);
    }

    public void CreateVisualization()
    {
        // Any earlier path is removed first, so calling this again replaces the previous one.
        DeleteVisualization();

        if (m_xArea.Visualization == EAreaTaskVisualization.None)
        {
            return;
        }

        List<TNavigationPoint> xPath = new List<TNavigationPoint>();

        // Start at the vehicle
        Transform xLink = m_xVehicle.transform.FindDeepChild("VisualizationLink");
        // The path starts at the vehicle's VisualizationLink and a point 3 units ahead of it;
        // without that child nothing is drawn.
        if (xLink == null)
        {
            return;
        }
        xPath.Add(new TNavigationPoint(xLink.position, 0f));
        xPath.Add(new TNavigationPoint(xLink.position + xLink.forward * 3f, 0f));
                
        Transform xLink2 = null;
        // Without a work-dependent area, the path ends at the active area's link, or at the gate's
        // plane position if there is none. Otherwise it ends at the vehicle of the task for that
        // area. Nothing is drawn if that task is missing, canceled, completed or has no vehicle.
        if (m_xArea.WorkDependendArea == null)
        {
            xLink2 = GetActiveArea().transform.FindDeepChild("VisualizationLink");
            if (xLink2 == null)
            {
                xLink2 = m_xFlight.m_xGateSetup.PlanePosition.transform;
            }
            GetPathStart(xPath, xLink2);
        }
        else
        {
            TFlightTask xWorkDependendTask = m_xFlight.FindAreaTask(m_xArea.WorkDependendArea);
            if( xWorkDependendTask == null || xWorkDependendTask.m_bCanceled  || xWorkDependendTask.m_bCompleted || xWorkDependendTask.m_xVehicle == null)
            {
                return;
            }
            xLink2 = xWorkDependendTask.m_xVehicle.transform.FindDeepChild("VisualizationLink");
            if (xLink2 == null)
            {
                return;
            }
            GetPathStart(xPath, xLink2);
        }

        TNavigationPiece[] axPieces = RoadNavigation.SmoothenPath(xPath, 3f);
        // A null result from smoothing draws nothing.
        if (axPieces == null)
        {
            return;
        }
        
        List<Vector3> axPoints = new List<Vector3>();
        for (int i = 0; i < axPieces.Length; ++i)
        {
            // Each smoothed piece adds its sampled points to one shared list.
            axPieces[ i ].CreatePoints(axPoints, 0.05f, 0.25f);
        }

        // The passenger or fuel style picks which named object under MainGame is passed to
        // Skidmarks.Create; other styles leave the visualization null and return.
        if (m_xArea.Visualization == EAreaTaskVisualization.Passengers)
        {
            m_xVisualization = Skidmarks.Create(MainGame.me.transform.FindDeepChild("PeoplePath"));
        }
        if( m_xArea.Visualization == EAreaTaskVisualization.Fuel)
        {
            m_xVisualization = Skidmarks.Create(MainGame.me.transform.FindDeepChild("FuelPath"));
        }
        if (m_xVisualization == null)
        {
            return;
        }
        m_xVisualization.Clear();

        if ( m_xVisualization != null)
        {
            int iLastIndex = -1;
            List<Vector3> axNormal = new List<Vector3>();
        
            for( int i=0;i<axPoints.Count;++i)
            {
                // Every smoothed point gets an up normal; the child points added next carry their
                // own transforms' up vectors.
                axNormal.Add(Vector3.up);
            }
            // The target's children go after the smoothed points and the vehicle link's children
            // go before them, so the marks run from the vehicle, along the curve, to the target.
            GetPath( axPoints, axNormal, xLink2);
            GetPath2(axPoints, axNormal, xLink);
            // Points and normals are reversed together so each point keeps its own normal.
            if( GetActiveArea().TurnVisualizationDirection )
            {
                axPoints.Reverse();
                axNormal.Reverse();
            }

            // A lead-in point is extrapolated one step before the first: with points at (0,0,0)
            // and (1,0,0) it lands at (-1,0,0). Each AddSkidMark result, starting from -1, is
            // passed to the next call to chain the marks.
            iLastIndex = m_xVisualization.AddSkidMark( axPoints[ 0 ] - ( axPoints[ 1] - axPoints[ 0 ]), axNormal[ 0 ], 1f, 0.5f, iLastIndex );
            for (int i = 0; i < axPoints.Count; ++i)
            {
                iLastIndex = m_xVisualization.AddSkidMark( axPoints[ i ], axNormal[ i ], 1f, 0.5f, iLastIndex );
            }
        }
    }
    #endregion

    public float GetStartTime()
    {
        // Returns the minutes since m_xTimeStart, but only while the flight is between InAir and
        // Departing and the task has a set time and is not completed; otherwise 0. A start at
        // 12:00 with game time 12:07:30 gives 7.5.
        if (m_bCompleted || !m_bTimeSet)
        {
            return 0f;
        }
        if( m_xFlight.m_eFlightStatus < EFlightStatus.InAir)
        {
            return 0f;
        }
        if( m_xFlight.m_eFlightStatus >= EFlightStatus.Departing )
        {
            return 0f;
        }

        return (float)(MainGame.me.Game.Time - m_xTimeStart).TotalMinutes;
    }


    public float GetEndTime()
    {     
        // Uses the same gates as GetStartTime but measures from m_xTimeEnd, so the value is
        // negative before the end time and positive after it.
        if (m_bCompleted || !m_bTimeSet)
        {
            return 0f;
        }
        if (m_xFlight.m_eFlightStatus < EFlightStatus.InAir)
        {
            return 0f;
        }
        if (m_xFlight.m_eFlightStatus >= EFlightStatus.Departing)
        {
            return 0f;
        }

        return (float)(MainGame.me.Game.Time - m_xTimeEnd).TotalMinutes;
    }

    static public Color GetColor(EFlightTaskTimeStatus eStatus, bool bDark = false)
    {
        // TBD, Canceled and any unlisted status give black; each other status picks a dark or
        // light packed colour through eGfx.Color.
        switch (eStatus )
        {
            case EFlightTaskTimeStatus.TBD:
            case EFlightTaskTimeStatus.Canceled:
                return Color.black;

            case EFlightTaskTimeStatus.Completed:
                return bDark ? eGfx.Color(3017750783L) : eGfx.Color(3556727039L);

            case EFlightTaskTimeStatus.Prepare:
                return bDark ? eGfx.Color(611297535L) : eGfx.Color(1150273791L);

            case EFlightTaskTimeStatus.Start:
                return bDark ? eGfx.Color(684674303L) : eGfx.Color(1493138687L);

            case EFlightTaskTimeStatus.Late:
                return bDark ? eGfx.Color(3752016127L) : eGfx.Color(4290992383L);

            case EFlightTaskTimeStatus.VeryLate:
                return bDark ? eGfx.Color(3744872191L) : eGfx.Color(4283848447L);
        }
        return Color.black;
    }


    public EFlightTaskTimeStatus GetTimeStatus()
    {
        // Checks run in order. Completed comes first. Then the flight phase decides: before InAir
        // gives TBD, before Arrived gives Prepare, and Departing or later gives Canceled. Last,
        // the minutes since start are compared with the area's window. With WorkTimeStart 5 and
        // WorkTimeEnd 30: 3 gives Prepare, 15 gives Start, 25 gives Late, and 30 or more gives
        // VeryLate.
        if( m_bCompleted )
        {
            return EFlightTaskTimeStatus.Completed;
        }
        if ( m_xFlight.m_eFlightStatus < EFlightStatus.InAir)
        {
            return EFlightTaskTimeStatus.TBD;
        }
        if (m_xFlight.m_eFlightStatus < EFlightStatus.Arrived)
        {
            return EFlightTaskTimeStatus.Prepare;
        }

        if (m_xFlight.m_eFlightStatus >= EFlightStatus.Departing)
        {
            return EFlightTaskTimeStatus.Canceled;
        }

        float fCurrentTime = GetStartTime();

        if (fCurrentTime < m_xArea.WorkTimeStart)
        {
            return EFlightTaskTimeStatus.Prepare;
        }
        if (fCurrentTime < m_xArea.WorkTimeEnd - 10)
        {
            return EFlightTaskTimeStatus.Start;
        }
        if ( fCurrentTime < m_xArea.WorkTimeEnd )
        {
            return EFlightTaskTimeStatus.Late;
        }
        return EFlightTaskTimeStatus.VeryLate;
    }

    /// <summary>
    /// A null area adds no step; only time-based work gets a random duration within WorkTime here.
    /// </summary>
    public void AddTask(ActionArea xActionArea, bool bMain = false, ETaskTag eTag = ETaskTag.None )
    {
        if( xActionArea == null )
        {
            return;
        }

        TTask xTask = new TTask();
        xTask.m_xArea.m_xSourceArea = xActionArea;
        xTask.m_xFlightTask = this;
        xTask.m_bMainTask = bMain;
        xTask.m_eTag = eTag;


        EAreaWorkType eType = xActionArea.WorkType;

        switch (eType)
        {
            case EAreaWorkType.TimeBased:
                {
                    // The float overload can return either end of the range, so WorkTime (20,40)
                    // yields a duration from 20 to 40.
                    xTask.m_fTaskDuration = UnityEngine.Random.Range(xActionArea.WorkTime.x, xActionArea.WorkTime.y);
                    break;
                }

            default:
                break;
        }

        if( bMain )
        {
            // The index is recorded before the Add, so it equals the new step's position; a later
            // bMain call replaces it.
            m_iMainTask = m_axTask.Count;
        }
        m_axTask.Add(xTask);

    }

   
    //------------------------------------------------------------------

	public bool isMainTaskDone()
	{
		// This relies on the order of ETaskStatus: Done and every later status count as done.
		return m_axTask[ m_iMainTask ].m_eStatus >= ETaskStatus.Done;
	}

	public bool isMainTaskParked()
	{
		// A completed task counts as parked whatever the main step's status is.
		if( m_bCompleted )
			return true;

		if( m_axTask[ m_iMainTask ].m_eStatus == ETaskStatus.ReadyToPerformTask || m_axTask[ m_iMainTask ].m_eStatus == ETaskStatus.PerformingTask )
			return true;
		
		return false;
	}

    public bool CanAIStart()
    {
        // AI can only take a task that has no vehicle and whose current step exists and is Active.
        if (m_xVehicle != null)
        {
            return false;
        }

        if (m_iActiveTask >= m_axTask.Count)
        {
            return false;
        }

        return m_axTask[m_iActiveTask].m_eStatus == ETaskStatus.Active;
    }

    //------------------------------------------------
	public void StartAI( Vehicle xVehicle )
	{
        AIVehicle xAI = xVehicle.m_xAIVehicle;
        if (xAI == null)
        {
            // A vehicle without an AIVehicle leaves the task unchanged. m_bAI is set before
            // AssignVehicle, so the vehicle receives the task flagged as AI.
            return;
        }
        m_bAI = true;
        
        AssignVehicle(xVehicle);
	}

    //------------------------------------------------
	public void AssignVehicle( Vehicle xVehicle, bool bInheritedVehicle = false )
	{
		m_xVehicle = xVehicle;
		
		m_xVehicle.m_xGameVehicle.AssignTask(this, m_bAI );
		m_bInheritedVehicle = bInheritedVehicle;
		// Marking the task started also stops a primary task's Completed from closing this one as
		// an unstarted secondary.
		m_bStarted = true;
		FormManager.me.formGate.Changed( );
	}

    //-------------------------------------------------
    public TTask        GetMainTask()
    {
        return m_axTask[m_iMainTask];
    }
    //-------------------------------------------------
    public TTask        GetActiveTask()
	{
		// Returns null once all steps are done, because m_iActiveTask then equals the count.
		if(( m_iActiveTask < 0 ) || ( m_iActiveTask >= m_axTask.Count ))
			return null;
	
		return m_axTask[ m_iActiveTask ];
	}

    public ActionArea GetActiveArea()
	{
        if ((m_iActiveTask < 0) || (m_iActiveTask >= m_axTask.Count))
            return null;

	    // The area comes from the step's TActionArea, so it is null until that step has allocated
	    // one.
	    return m_axTask[ m_iActiveTask ].m_xArea.GetArea();
	}

    public void Completed( bool bSucessfull = true, bool bDelete = false, bool bBought = false)
    {
        // Flags and change markers are set first, so everything below, including a secondary
        // task's own Completed, already sees this task as done.
        m_bCompleted = true;
        m_bActive = false;
        m_xParkingSpace = null;
        m_xChanged.Set();
        m_xFlight.m_xChanged.Set();

        // A secondary task that never started is closed as unsuccessful; one that already started
        // is left to finish.
        if( m_xSecondaryTask != null && !m_xSecondaryTask.m_bStarted )
        {
            m_xSecondaryTask.Completed(false, false, false);
        }

        // Rewards, the ledger entry, the warning and the game-over check happen only for
        // user-handled flights completed successfully. A bought completion skips XP and statistics
        // but still reaches the ledger with bBought set.
        if (m_xFlight.m_bUserHandled && bSucessfull)
        {
            TaskTypeTutorial.CompleteTutorial(this);

            if (!bBought)
            {
				if (m_xVehicle != null)
				{
					Statistics.CompleteTask(m_xVehicle.m_xGameVehicle.TaskType, m_xVehicle.m_bAI, m_xVehicle.m_xGameVehicle.m_bRented );

                    if (m_xVehicle.m_xGameVehicle.m_xPersonnelDriver != null)
					{
                        m_xVehicle.m_xGameVehicle.m_xPersonnelDriver.AddXP(100);
                        Debug.Log("Award 100 XP to [" + m_xVehicle.m_xGameVehicle.m_xPersonnelDriver.m_sName + "]");

                        if (m_xVehicle.m_xGameVehicle.m_xTask.m_xFlightTask != this)
                        {
                            Debug.LogWarning("Awarding XP to vehicle driver even though vehicle is assigned to another task!", m_xVehicle);
                        }
                    }
                }
				MainGame.me.Game.AddXP(100);
                PersonnelManager.me.m_xPlayer.AddXP(50);

            }
            
            MainGame.me.ledger.CompleteTask( m_xFlight, m_xVehicle != null ? m_xVehicle.m_xGameVehicle : null, m_xArea, bBought, m_iCost, 100 );

            if ((FormManager.me.formAdministration.SelectedGroup == EAdminGroup.Driving) && (m_xVehicle == Vehicle.m_xActiveVehicle))
            {
                FormManager.me.formAdministration.HideActiveTask();
            }
            FormManager.me.formWarning.Show(m_xFlight.m_sName, LocalizationManager.L("Task completed"), EWarningType.Info);
            MainGame.me.CheckGameOver( false );
        }


        // Vehicle cleanup runs only while the vehicle is still assigned to this task, so a vehicle
        // that has moved on keeps its navigation and task.
        if ( m_xVehicle != null && m_xVehicle.m_xGameVehicle.m_xTask.m_xFlightTask == this)
        {
            m_xVehicle.m_xGameVehicle.ClearNavigation();
            m_xVehicle.m_xGameVehicle.UnassignTask();
         

            if (m_xVehicle.m_xGameVehicle.m_xAICompany != null)
            {
                // AI company vehicles are deleted unless the vehicle was deduced; a deduced one is
                // deleted only when bDelete is set.
                if (!m_bDeducedVehicle || bDelete)
                {
                    m_xVehicle.m_xGameVehicle.m_xAICompany.DeleteVehicle(m_xVehicle.m_xGameVehicle);
                }
            }

            if( bBought && !m_xVehicle.m_xGameVehicle.m_bDeleted )
            {
                // A bought task is finished at once. The first step flagged as last, if not yet
                // Completed or Done, runs its source area's arrival or departure cargo task
                // according to the flight direction. Baggage-loader work also hides the vehicle's
                // main cargo. The loop stops at that first last-flagged step either way.
                for (int i=0; i< m_axTask.Count; ++i )
                {
                    if (m_axTask[i].m_bLastTask)
                    {
                        if(( m_axTask[ i ].m_eStatus != ETaskStatus.Completed ) && ( m_axTask[ i ].m_eStatus != ETaskStatus.Done))
                        {
                            if (m_xFlight.m_eDirection == EFlightDirection.Arrival)
                            {
                                m_axTask[i].ExecuteCargoTask(m_axTask[i].m_xArea.m_xSourceArea.ArrivalCargoTask);
                            }
                            else
                            {
                                m_axTask[i].ExecuteCargoTask(m_axTask[i].m_xArea.m_xSourceArea.DepartureCargoTask);
                            }

                            if (m_xArea.m_xTaskWork != null && m_xArea.m_xTaskWork is TaskWorkBaggageLoader)
                            {
                                m_xVehicle.CargoHideAll( ETaskCargoType.Main );
                            }
                        }
                        break;
                    }
                }
            }
        }

        {
            // A sky bridge is released only if it still points to this task. AI tasks use their
            // own bridge reference; other tasks go through the gate setup and also unassign the
            // RemoveFromGate area.
            if (m_xArea.Task == ETaskType.SkyBridge)
            {
                if (m_bAI)
                {
                    if (m_xSkyBridge.m_xGameSkyBridge.m_xFlightTask == this)
                    {
                        m_xSkyBridge.m_xGameSkyBridge.m_xFlightTask = null;
                    }
                }
                else
                {
                    if (m_xFlight.m_xGateSetup.m_xSkyBridge.m_xGameSkyBridge.m_xFlightTask == this)
                    {
                        m_xFlight.m_xGateSetup.m_xSkyBridge.m_xGameSkyBridge.m_xFlightTask = null;

                        if (m_xArea.RemoveFromGate != null)
                        {
                            m_xArea.RemoveFromGate.GetArea().UnassignFlight();
                        }
                    }
                }
            }
        }
        // The done count, visualization removal and step deactivation run on every completion,
        // whatever the flags above.
        m_xFlight.UpdateDoneCount();
        DeleteVisualization();
        foreach (TTask xTask in m_axTask)
        {
            xTask.Deactivate();
        }
        FormManager.me.formAdministration.UpdateTaskCount();
        
    }

    public void Cancel()
    {
        m_bCanceled = true;
        // A canceled task is also marked completed, so Update stops driving it.
        m_bCompleted = true;

        if (m_xArea.OptionalTask)
        {
            m_xFlight.m_iOptionalTaskCanceled++;
        }
        // Recurses into every other task of the flight whose DependendArea is this task's area, so
        // a chain in which B depends on A and C depends on B cancels all three.
        foreach (TFlightTask xTask in m_xFlight.m_axTask)
        {
            if (xTask == this)
            {
                continue;
            }
            if (xTask.m_xArea.DependendArea == m_xArea)
            {
                xTask.Cancel();
            }
        }
        m_xFlight.UpdateDoneCount();
        m_xChanged.Set();
        m_xFlight.m_xChanged.Set();
        FormManager.me.formGate.Refresh(null, true);

    }
    
    //-------------------------------------------------
	public void Update()
    {
        if( m_bCompleted )
        {
            return;
        }

        // One step is driven per call. When it reports Completed the index moves on, and after the
        // last step Completed runs with its default arguments.
        TTask pxActiveTask   = m_axTask[ m_iActiveTask ];

        pxActiveTask.Update();

	    if( pxActiveTask.m_eStatus == ETaskStatus.Completed )
        {
            m_iActiveTask++;
            if( m_iActiveTask >= m_axTask.Count )
            {
                Completed();
            }
        }
    }

    //-------------------------------------------------
    // Load/Save
    //----------------------------------------------------------

    public void LoadData(FlightTaskData flightTaskData)
    {
        // The type is reset from the runtime type and the id from the saved guid, replacing the
        // values set by the constructor.
        m_xLinkId.m_sType = GetType().ToString();
        m_xLinkId.m_sId = flightTaskData.guid;

        m_bActive = flightTaskData.active;
        m_bWorking = flightTaskData.working;
        m_bCompleted = flightTaskData.completed;
        m_bStarted = flightTaskData.started;
        m_bCanceled = flightTaskData.canceled;
        m_bInheritedVehicle = flightTaskData.inheritedVehicle;
        m_bDeducedVehicle = flightTaskData.deducedVehicle;
        m_bAI = flightTaskData.ai;
        m_bAIstarted = flightTaskData.aiStarted;
        m_bTimeSet = flightTaskData.timeSet;

        m_xTimeStart = flightTaskData.timeStart;
        m_xTimeEnd = flightTaskData.timeEnd;
        m_xTimeDone = flightTaskData.timeDone;

        m_iActiveTask = flightTaskData.activeTask;
        m_iMainTask = flightTaskData.mainTask;

        // Steps are rebuilt in saved order with their owner set; references to other objects wait
        // for LinkData.
        m_axTask.Clear();
        if (flightTaskData.tasks != null)
        {
            for (int i = 0; i < flightTaskData.tasks.Count; ++i)
            {
                TTask gateTask = new TTask();
                gateTask.LoadData(flightTaskData.tasks[i]);
                gateTask.m_xFlightTask = this;
                m_axTask.Add(gateTask);
            }
        }

        m_iCost = flightTaskData.cost;
    }

    public void LinkData(TGameState gameState, FlightTaskData flightTaskData)
    {
        // Must follow LoadData for all saved objects. Steps are linked pairwise by index and stop
        // at the shorter of the two lists.
        if (flightTaskData.tasks != null)
        {
            for (int i = 0; i < m_axTask.Count; ++i)
            {
                if (i < flightTaskData.tasks.Count)
                {
                    m_axTask[i].LinkData(gameState, flightTaskData.tasks[i]);
                }
                else
                {
                    break;
                }
            }
        }
        m_xActiveArea = gameState.GetItemForGuid<ActionArea>(flightTaskData.activeAreaGuid);
        m_xArea = gameState.GetItemForGuid<ActionArea>(flightTaskData.areaGuid);
        m_xVehicle = gameState.GetItemForGuid<Vehicle>(flightTaskData.vehicleGuid);
        m_xSkyBridge = gameState.GetItemForGuid<SkyBridge>(flightTaskData.skybridgeGuid);
        m_xParkingSpace = gameState.GetItemForGuid<ParkingSpace>(flightTaskData.parkingSpaceGuid);
        m_xPrimaryTask = gameState.GetItemForGuid<TFlightTask>(flightTaskData.primaryTaskGuid);
        m_xSecondaryTask = gameState.GetItemForGuid<TFlightTask>(flightTaskData.secondaryTaskGuid);

        // Only the presence of a visualization is saved, so it is redrawn here, after the area and
        // vehicle references above are resolved.
        if (flightTaskData.hasVisualization)
        {
            CreateVisualization();
        }
    }

    public FlightTaskData GetSaveData()
    {
        FlightTaskData flightTaskData = new FlightTaskData();

        // The version is written as 0. Steps are saved in order, so LoadData rebuilds the same
        // indices for m_iActiveTask and m_iMainTask.
        flightTaskData.version = 0;
        flightTaskData.guid = m_xLinkId.m_sId;
        flightTaskData.active = m_bActive;
        flightTaskData.working = m_bWorking;
        flightTaskData.completed = m_bCompleted;
        flightTaskData.started = m_bStarted;
        flightTaskData.canceled = m_bCanceled;
        flightTaskData.inheritedVehicle = m_bInheritedVehicle;
        flightTaskData.deducedVehicle = m_bDeducedVehicle;
        flightTaskData.ai = m_bAI;
        flightTaskData.aiStarted = m_bAIstarted;
        flightTaskData.timeSet = m_bTimeSet;

        flightTaskData.timeStart = m_xTimeStart;
        flightTaskData.timeEnd = m_xTimeEnd;
        flightTaskData.timeDone = m_xTimeDone;

        flightTaskData.activeTask = m_iActiveTask;
        flightTaskData.mainTask = m_iMainTask;
        flightTaskData.tasks = new List<TaskData>();
        for (int i = 0; i < m_axTask.Count; ++i)
        {
            flightTaskData.tasks.Add(m_axTask[i].GetSaveData());
        }
        if (m_xActiveArea != null)
        {
            flightTaskData.activeAreaGuid = m_xActiveArea.m_xLinkId.m_sId;
        }
        if (m_xArea != null)
        {
            flightTaskData.areaGuid = m_xArea.m_xLinkId.m_sId;
        }
        if (m_xVehicle != null)
        {
            flightTaskData.vehicleGuid = m_xVehicle.m_xLinkId.m_sId;
        }
        if (m_xSkyBridge != null)
        {
            flightTaskData.skybridgeGuid = m_xSkyBridge.m_xLinkId.m_sId;
        }
        if( m_xParkingSpace != null)
        {
            flightTaskData.parkingSpaceGuid = m_xParkingSpace.m_xLinkId.m_sId;
        }

        if (m_xPrimaryTask != null)
        {
            flightTaskData.primaryTaskGuid = m_xPrimaryTask.m_xLinkId.m_sId;
        }
        if (m_xSecondaryTask != null)
        {
            flightTaskData.secondaryTaskGuid = m_xSecondaryTask.m_xLinkId.m_sId;
        }
        
        // Only whether a visualization exists is stored, not its points.
        flightTaskData.hasVisualization = m_xVisualization != null;
        flightTaskData.cost = m_iCost;

        return flightTaskData;
    }

	

}
