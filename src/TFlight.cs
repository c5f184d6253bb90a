/*
 * Holds one flight's state: the ground-handling tasks built from its gate's action areas, and the
 * plane's path through landing, taxiing, parking, pushback and takeoff. Setup creates the tasks
 * and their costs. Update is polled every tick and moves things on by game time, plane animation
 * and AI navigation results. SetFlightStatus and SetPlaneState run side effects that can call each
 * other and Navigate. An arrival and a departure sharing a plane are linked through
 * m_xOtherFlight: the arrival hands the plane to the departure once its work is done, and deleting
 * them is coordinated. Loading needs LoadData before LinkData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// m_xLinkId, inherited from TLink, is the identity used for save/load registration and for guid
/// lookup in LinkData.
/// </summary>
public class TFlight : TLink
{
	public string m_sName = string.Empty;
	public string m_sCity = string.Empty;
	/// <summary>
	/// When true, finishing the tasks pays the player and grants XP, and Update does not start AI
	/// crews for the tasks.
	/// </summary>
	public bool m_bUserHandled;
    public bool m_bFirstTaskActivated;
	public float m_fPay;
	/// <summary>
	/// Scheduled time: task windows are first offset from it, and an in-air arrival may land from
	/// 15 minutes before it and is canceled after 60 minutes past it.
	/// </summary>
	public DateTime m_xTime;
    /// <summary>
    /// Game time when the plane reached the gate or boarding began; UpdateTasksTimes re-bases every
    /// task window on it.
    /// </summary>
    public DateTime m_xGateTime;
	public int m_iPassengers;
	public EFlightDirection m_eDirection;
	public EFlightType m_eType;
	public EFlightStatus m_eFlightStatus;
	/// <summary>
	/// One entry per action area that passed the filters in Setup; each entry holds its own ordered
	/// sub-task list.
	/// </summary>
	public List<TFlightTask> m_axTask = new List<TFlightTask> ();
	/// <summary>
	/// Set when a follow-me task exists; landing then sends the plane to the airstrip taxi point
	/// instead of straight to the gate.
	/// </summary>
	public bool m_bTaxiTask;
	/// <summary>
	/// Setup adds up sub-task counts here, and UpdateDoneCount later overwrites it without canceled
	/// tasks.
	/// </summary>
	public int m_iTaskTotal;
	public int m_iTaskDone;
	public int m_iOptionalTaskCanceled;
	public bool m_bTasksCompleted;
	/// <summary>
	/// Count of tasks that are canceled, completed or past their sub-task flagged m_bLastTask;
	/// Update compares it with m_axTask.Count.
	/// </summary>
	public int m_iLastTaskDone;
	/// <summary>
	/// Goal of the current navigation leg; it decides how SetPlaneState and Update react when the
	/// plane state changes or driving ends.
	/// </summary>
	public EPlaneTarget m_eTarget;
	public EPlaneState m_ePlaneState;
	/// <summary>
	/// Set when a landing or takeoff animation starts and cleared when it ends, so the end is
	/// handled only once.
	/// </summary>
	public bool m_bAnimation;
	public Agency m_xAgency;
	public AirportGateSetup m_xGateSetup;
	public AirstripPart m_xAirstrip;
	public Plane m_xPlane;
	/// <summary>
	/// The paired flight using the same plane: for an arrival, the departure that follows it.
	/// </summary>
	public TFlight m_xOtherFlight;

	/// <summary>
	/// Set both before and after every status or plane-state change.
	/// </summary>
	public TChange m_xChanged = new TChange ();

	public TFlight ()
	{
        // The empty id is replaced by the saved guid in LoadData.
        m_xLinkId = new TLinkId("Flight", string.Empty);
	}

	public override string ToString()
	{
		// Reads m_xGateSetup, so it only works after Setup or LinkData has assigned a gate.
		return m_sName + " " + m_xGateSetup.m_xGate.name + " F:" + m_eFlightStatus + " P:" + m_ePlaneState;
	}
		
	/// <summary>
	/// Needs a non-empty m_asDestination. Task costs share out the pay: with pay 5000 and 4 tasks,
	/// 1250 rounds up to 1300 per task, and 2600 for a task that has a secondary. Rounding up means
	/// the costs can add up to more than the pay.
	/// </summary>
	public void Setup (Agency xAgency, AirportGateSetup xGate, AirstripPart xAirstrip, Plane xPlane)
	{
		m_xAgency = xAgency;
		m_xGateSetup = xGate;
		m_xAirstrip = xAirstrip;
		m_xPlane = xPlane;
		m_eDirection = xAirstrip.Type;
		// The integer Range excludes its maximum, so the number runs from 1010 to 9089.
		m_sName = xAgency.FlightLetters + UnityEngine.Random.Range (1010, 9090);
		m_fPay = UnityEngine.Random.Range (xPlane.Pay.x, xPlane.Pay.y) * xGate.m_xGate.PayModifier * xAgency.PayModifier;
		// Integer halving: a capacity of 181 gives 90 to 180 passengers, since the upper bound is
		// excluded.
		m_iPassengers = UnityEngine.Random.Range (xPlane.PassengersCapacity / 2, xPlane.PassengersCapacity);
		m_sCity = xAgency.m_asDestination [UnityEngine.Random.Range (0, xAgency.m_asDestination.Length)];
		// m_iTaskTotal is not cleared here, so it keeps adding onto whatever it held before.
		m_axTask.Clear ();
		foreach (ActionArea xArea in m_xGateSetup.m_axActionArea) 
		{
			// An area takes part only if it is flagged for this flight's direction.
			if (m_eDirection == EFlightDirection.Arrival && !xArea.Arrival)
				continue;
			if (m_eDirection == EFlightDirection.Departure && !xArea.Departure)
				continue;
			// A follow-me task is only possible when the airstrip has a taxi point; only its work
			// area is tagged PlaneTaxi.
			if (xArea.Task == ETaskType.FollowMe)
			{
				if (m_xAirstrip.m_xTaxiTransform == null)
					continue;
				m_bTaxiTask = true;
			}
			// Gangway and sky bridge exclude each other, chosen by whether the gate has a sky
			// bridge.
			if (xArea.Task == ETaskType.Gangway && m_xGateSetup.m_xSkyBridge != null)
				continue;
			if (xArea.Task == ETaskType.SkyBridge && m_xGateSetup.m_xSkyBridge == null)
				continue;
			// An optional area is kept with a chance of roughly 60 percent.
			if (xArea.OptionalTask && UnityEngine.Random.Range (0.0f, 1.0f) > 0.6f)
				continue;
			TFlightTask xTask = new TFlightTask ();
			// A fresh random id lets each task register with TSaveLoadManager on its own.
			xTask.m_xLinkId = TLinkId.CreateRandomTLinkId (xTask.m_xLinkId.m_sType);
			xTask.m_xArea = xArea;
			xTask.m_xFlight = this;
			// A first estimate from the scheduled time; UpdateTasksTimes replaces it once the
			// plane reaches the gate or boarding starts.
			xTask.m_xTimeStart = m_xTime.AddMinutes (xArea.WorkTimeStart);
			xTask.m_xTimeEnd = m_xTime.AddMinutes (xArea.WorkTimeEnd);
			// Sub-task order is start area, main area, end area, then a remove-from-gate step.
			// Only the main area gets the true flag, and only a follow-me main area is tagged
			// PlaneTaxi.
			xTask.AddTask (xArea.GetStartActionArea (m_eDirection), false, ETaskTag.None);
			xTask.AddTask (xArea, true, xArea.Task == ETaskType.FollowMe ? ETaskTag.PlaneTaxi : ETaskTag.None);
            xTask.AddTask (xArea.GetEndActionArea (m_eDirection), false, ETaskTag.None);
            // The end area, not the removal step, is marked last, so UpdateDoneCount counts a task
            // as finished before its removal step is done.
            xTask.m_axTask [xTask.m_axTask.Count - 1].m_bLastTask = true;
            if (xArea.RemoveFromGate != null)
				xTask.AddTask (xArea.RemoveFromGate.GetArea (), false, ETaskTag.None);
			else
				xTask.AddTask (FlightManager.me.AreaRemoveFromGate.GetArea (), false, ETaskTag.None);
			// Four sub-tasks are added per task above, so each kept area adds 4.
			m_iTaskTotal += xTask.m_axTask.Count;
			if (xTask.m_xArea.SecondaryTask)
			{
				// The secondary is linked to whichever task was added just before it. A secondary
				// area that comes first in the loop would index -1.
				xTask.m_xPrimaryTask = m_axTask [m_axTask.Count - 1];
				xTask.m_xPrimaryTask.m_xSecondaryTask = xTask;
			}
			TSaveLoadManager.Register (xTask);
			m_axTask.Add (xTask);
		}
		// With zero tasks this float division gives a non-finite value, but the loop below then
		// never runs.
		float fHalf = m_fPay / m_axTask.Count;
		int iHalf = Mathf.CeilToInt (fHalf / 100.0f) * 100;
		for (int i = 0; i < m_axTask.Count; ++i) 
		{
			// The task is still created and given a cost, then canceled at once.
			if (m_axTask [i].m_xArea.CancelIfSkyBridge && m_xGateSetup.m_xSkyBridge != null)
				m_axTask [i].Cancel ();
			if (m_axTask [i].m_xSecondaryTask != null)
				m_axTask [i].m_iCost = iHalf * 2;
			else
				m_axTask [i].m_iCost = iHalf;
		}
		m_xPlane.transform.name = m_xPlane.Name + " " + m_sName;
		// Parented to the gate and snapped to its origin. The plane is later moved by landing and
		// navigation.
		m_xPlane.transform.parent = m_xGateSetup.transform;
		m_xPlane.transform.position = m_xGateSetup.transform.position;
		m_xGateSetup.m_xGate.OrbitCamera.SetFocus (m_xPlane.transform);
	}

	/// <summary>
	/// The target is pushed forward along the parking spot by the front axle z minus twice the rear
	/// axle z. With front 10 and rear -5 that is 10 + 10 = 20 units. xFollow lets the plane trail
	/// an escort vehicle.
	/// </summary>
	public void NavigatePlaneToTheGate(Transform xFollow = null, bool bFollowAI = false)
	{
		Navigate(m_xGateSetup.PlanePosition.transform.position + 
			m_xGateSetup.PlanePosition.transform.forward * 
			(m_xPlane.m_xAIVehicle.AxisFront.transform.localPosition.z - 
				m_xPlane.m_xAIVehicle.AxisRear.transform.localPosition.z * 2.0f), 
			m_xGateSetup.PlanePosition.transform.forward, 
			EPlaneTarget.Gate);
		m_xPlane.m_xAIVehicle.m_xGameAIVehicle.SetFollow(xFollow, bFollowAI);
	}

	/// <summary>
	/// Starts an AI route with end-direction matching and off-path start and end segments turned
	/// off. It then sets Driving, and only afterwards assigns m_eTarget, so SetPlaneState still
	/// sees the old target, which Driving leaves untouched.
	/// </summary>
	public void Navigate(Vector3 vTarget,
		Vector3 vTargetDir,
		EPlaneTarget eTarget)
	{
		TRoadNavigationSettings xSettings = new TRoadNavigationSettings ();
		xSettings.m_bUseEndDirection = false;
		xSettings.m_bMakeEndOffNavigationPath = false;
		xSettings.m_bMakeStartOffNavigationPath = false;
		m_xPlane.m_xAIVehicle.NavigateTo (vTarget, xSettings);
		SetPlaneState (EPlaneState.Driving);
		m_eTarget = eTarget;
	}

	/// <summary>
	/// Same route setup as the overload above, without a direction argument.
	/// </summary>
	public void Navigate(Vector3 vTarget,
		EPlaneTarget eTarget)
	{
		TRoadNavigationSettings xSettings = new TRoadNavigationSettings ();
		xSettings.m_bUseEndDirection = false;
		xSettings.m_bMakeEndOffNavigationPath = false;
		xSettings.m_bMakeStartOffNavigationPath = false;
		m_xPlane.m_xAIVehicle.NavigateTo (vTarget, xSettings);
		SetPlaneState (EPlaneState.Driving);
		m_eTarget = eTarget;
	}

	/// <summary>
	/// Needs a path of at least four points. The plane reverses to 80 units before path point 1,
	/// against the direction from point 1 to point 3, with BackOff as target. A pushing carrier is
	/// attached afterwards.
	/// </summary>
	public void Depart(Vehicle xCarrier = null)
	{
		SetFlightStatus (EFlightStatus.Departing);
		AirstripPart xAirstrip = FlightManager.me.FindAirstrip (m_xPlane.PlaneSize, EFlightDirection.Departure);
		m_xAirstrip = xAirstrip;
		TRoadNavigationSettings xSettings = new TRoadNavigationSettings ();
		xSettings.m_bMakeEndOffNavigationPath = false;
		xSettings.m_bMakeStartOffNavigationPath = false;
		TNavigationPoint[] axPoints = m_xPlane.m_xAIVehicle.Navigation.FindPath (m_xPlane.transform.position, xAirstrip.transform.position, xSettings);
		Vector3 vStart = axPoints [0].m_vPosition;
		Vector3 vEnd = axPoints [1].m_vPosition;
		Vector3 v = axPoints [3].m_vPosition;
		// Debug lines for the pushback route, drawn for 60 seconds.
		Debug.DrawLine (vStart, vEnd, Color.red, 60.0f);
		Debug.DrawLine (vEnd, v, Color.red, 60.0f);
		m_xPlane.m_xAIVehicle.m_xGameAIVehicle.m_bReverse = true;
		Navigate(vEnd - (v - vEnd).normalized * 80.0f, 
			(v - vEnd).normalized, 
			EPlaneTarget.BackOff);
		if (xCarrier != null)
			m_xPlane.AttachVehicle (xCarrier);
	}

	/// <summary>
	/// Does nothing when the status is unchanged. Arrivals re-base task times on Arrived and
	/// departures on Boarding. A completed departure frees the gate.
	/// </summary>
	public void SetFlightStatus(EFlightStatus eStatus)
	{
		if (m_eFlightStatus == eStatus)
			return;
		m_xChanged.Set ();
		m_eFlightStatus = eStatus;
		switch (m_eFlightStatus) {
		case EFlightStatus.Landing:
			m_xPlane.gameObject.SetActive (true);
			// Landing makes the plane visible, starts its landing, and reserves the gate's game
			// gate for it.
			m_xPlane.Land (this);
			m_xGateSetup.m_xGate.m_xGameGate.AssignPlane (m_xPlane);
			break;
		case EFlightStatus.Arrived:
            m_xGateTime = MainGame.me.Game.Time;
            if (m_eDirection == EFlightDirection.Arrival)
				UpdateTasksTimes ();
			break;
        case EFlightStatus.Boarding:
            m_xGateTime = MainGame.me.Game.Time;
            if (m_eDirection == EFlightDirection.Departure)
                UpdateTasksTimes();
            break;
		case EFlightStatus.Completed:
			if (m_eDirection == EFlightDirection.Departure)
				m_xGateSetup.m_xGate.m_xGameGate.AssignPlane (null);
			break;
		}
		m_xChanged.Set ();
	}

	/// <summary>
	/// Its effects depend on m_eTarget. The Landed case calls Navigate, which sets Driving through
	/// recursion and changes m_eTarget to Taxi or Gate, so the BackOff and TakeOff checks below do
	/// not fire on that same call.
	/// </summary>
	public void SetPlaneState(EPlaneState eState)
	{
		if (m_ePlaneState == eState)
			return;
		m_xChanged.Set ();
		m_ePlaneState = eState;
		if (m_eTarget == EPlaneTarget.Gate) 
		{
			switch (eState)
			{
			case EPlaneState.Landed:
				if (m_bTaxiTask) 
					Navigate (m_xAirstrip.m_xTaxiTransform.transform.position + m_xAirstrip.m_xTaxiTransform.transform.forward * (m_xPlane.m_xAIVehicle.AxisFront.transform.localPosition.z),
						EPlaneTarget.Taxi);
				else
					NavigatePlaneToTheGate ();
				SetFlightStatus (EFlightStatus.Landed);
				break;
			case EPlaneState.Arrived:
				SetFlightStatus (EFlightStatus.Arrived);
				break;
			}
		}
		// The pushback has ended: stop reversing and drive forward to the departure airstrip.
		if (m_eTarget == EPlaneTarget.BackOff) {
			if (eState == EPlaneState.DriveToTakeOff) 
			{
				m_xPlane.m_xAIVehicle.m_xGameAIVehicle.m_bReverse = false;
				Navigate (m_xAirstrip.transform.position, 
					m_xAirstrip.transform.forward, 
					EPlaneTarget.TakeOff);
			} 
		} 
		if (m_eTarget == EPlaneTarget.TakeOff) 
		{
			if (eState == EPlaneState.ReadyToTakeOff) 
			{
				// Starts the takeoff and then moves on to TakingOff through a recursive call;
				// Update later turns that into Delete when the animation ends.
				m_xPlane.TakeOff (this);
				SetPlaneState (EPlaneState.TakingOff);
			} 
		}
		m_xChanged.Set ();
	}

	/// <summary>
	/// Writes the fields directly, so none of the setters' side effects or change flags run. Only
	/// an arrival passes this on to its partner, so the recursion stops after one step.
	/// </summary>
	public void SetForDelete()
	{
		m_eFlightStatus = EFlightStatus.Canceled;
		m_ePlaneState = EPlaneState.Delete;
		if (m_eDirection == EFlightDirection.Arrival && m_xOtherFlight != null)
			m_xOtherFlight.SetForDelete ();
	}

	/// <summary>
	/// Each task is closed and unregistered before the gate and airstrip are released. The plane is
	/// destroyed only when no partner link is left, so in a linked pair the flight deleted second
	/// removes it. The first one clears the partner's back-link but keeps its own.
	/// </summary>
	public void Delete()
	{
		TSaveLoadManager.Unregister (this);
		foreach (TFlightTask xTask in m_axTask) 
		{
            xTask.Completed (false, true, false);
			TSaveLoadManager.Unregister (xTask);
		}
		m_xGateSetup.Reset ();
		m_xAirstrip.UnassignPlane (m_xPlane);
		if (m_xOtherFlight != null && m_xOtherFlight.m_xOtherFlight == this) {
			// A departure deleted while its arrival has already ended also marks the arrival's
			// plane state as Delete.
			if (m_eDirection == EFlightDirection.Departure && m_xOtherFlight.m_eDirection == EFlightDirection.Arrival) {
				if (m_xOtherFlight.m_eFlightStatus == EFlightStatus.Canceled || m_xOtherFlight.m_eFlightStatus == EFlightStatus.Completed)
					m_xOtherFlight.SetPlaneState (EPlaneState.Delete);
			}
			m_xOtherFlight.m_xOtherFlight = null;
		}
		if (m_xOtherFlight == null) {
			FlightManager.me.m_axPlane.Remove (m_xPlane);
			m_xPlane.Delete ();
		}
	}

	/// <summary>
	/// Linear search returning the first match; a null area returns null at once.
	/// </summary>
	public TFlightTask FindAreaTask(ActionArea xArea)
	{
		if (xArea == null)
			return null;
		foreach (TFlightTask xTask in m_axTask) 
		{
			if (xTask.m_xArea == xArea)
				return xTask;
		}
		return null;
	}

	public bool isAreaParked(ActionArea xArea)
	{
		TFlightTask xTask = FindAreaTask (xArea);
		if (xTask == null)
			return false;
		return xTask.isMainTaskParked ();
	}

	public bool isAreaDone(ActionArea xArea)
	{
		TFlightTask xTask = FindAreaTask (xArea);
		if (xTask == null)
			return false;
		// Counts as done when the main sub-task is finished or the whole task is completed.
		return xTask.isMainTaskDone () || xTask.m_bCompleted;
	}

    /// <summary>
    /// Sets every task window from m_xGateTime and marks it set, then refreshes the gate form so it
    /// shows the new times.
    /// </summary>
    public void UpdateTasksTimes()
    {
        foreach (TFlightTask xTask in m_axTask)
        {
            xTask.m_xTimeStart = m_xGateTime.AddMinutes(xTask.m_xArea.WorkTimeStart);
            xTask.m_xTimeEnd = m_xGateTime.AddMinutes(xTask.m_xArea.WorkTimeEnd);
            xTask.m_bTimeSet = true;
        }
        FormManager.me.formGate.Refresh(null, true);
    }

	/// <summary>
	/// Returns the pushing carrier only when exactly one uncompleted task is left and it is an
	/// airplane-carrier task whose active step is performing pushback. With two tasks still open,
	/// the result is null.
	/// </summary>
	private Vehicle OnlyAirplaneCarrierLeft ()
	{
		int iLeft = 0;
		Vehicle xCarrier = null;
		foreach (TFlightTask xTask in m_axTask)
		{
			if (xTask.m_bCompleted)
				continue;
			TTask xActiveTask = xTask.GetActiveTask ();
			++iLeft;
			// Short-circuiting means the active step is read only for airplane-carrier tasks.
			if (xTask.m_xArea.Task == ETaskType.AirplaneCarrier && 
			    xActiveTask.m_xArea.m_xSourceArea.WorkType == EAreaWorkType.PushPlaneBack &&
			    xActiveTask.m_eStatus == ETaskStatus.PerformingTask)
			    xCarrier = xTask.m_xVehicle;
		}
		if (iLeft == 1)
			return xCarrier;
		return null;
	}
		
	public void Update ()
	{
        DateTime xNow = MainGame.me.Game.Time;
        // With a schedule of 10:00, landing may begin after 9:45, and the flight is canceled after
        // 11:00. The airstrip assignment is tried only when the gate can take the plane.
        if (m_eDirection == EFlightDirection.Arrival && m_eFlightStatus == EFlightStatus.InAir)
		{
            if (xNow > m_xTime.AddMinutes(60.0))
            {
                SetFlightStatus(EFlightStatus.Canceled);
                if (m_xOtherFlight != null)
                    m_xOtherFlight.SetFlightStatus(EFlightStatus.Canceled);
                return;
            }
            else if (xNow.AddMinutes(15.0) > m_xTime && m_xGateSetup.m_xGate.m_xGameGate.CanAssignPlane() && m_xAirstrip.AssignPlane(m_xPlane)) 
			{
				SetFlightStatus (EFlightStatus.Landing);
			}
		}
		// Leaves the gate with the carrier once only the pushback is left, or unescorted once
		// every task is past its last-flagged step.
		if (m_eDirection == EFlightDirection.Departure && m_eFlightStatus == EFlightStatus.Boarding) 
		{
			Vehicle xCarrier = OnlyAirplaneCarrierLeft ();
			if (xCarrier != null)
				Depart (xCarrier);
			if (m_iLastTaskDone >= m_axTask.Count)
				Depart ();
		}
		// The flag makes the rewards run once: 500 game XP, 250 player XP, the pay and a ledger
		// entry, then an all-flights check that shows a reminder prompt.
		if (!m_bTasksCompleted && m_iTaskTotal > 0 && m_iTaskDone >= m_iTaskTotal)
		{
			m_bTasksCompleted = true;
            if (m_bUserHandled)
            {
                MainGame.me.Game.AddXP(500);
                PersonnelManager.me.m_xPlayer.AddXP(250);
                FormAnimatedMessage.Create(LocalizationManager.L("Flight completed"));
                MainGame.me.Game.Earn(m_fPay);
                MainGame.me.ledger.CompleteFlight(this, m_fPay, 500);
                Statistics.CompleteFlight();
                MainGame.me.CheckGameOver(false);
                bool bAllCompleted = true;
                foreach (TFlight xF in FlightManager.me.m_axUserFlight)
                {
                    if (!xF.m_bTasksCompleted)
                    {
                        bAllCompleted = false;
                        break;
                    }
                }
                if (bAllCompleted)
                {
                    FormManager.me.formQuery.Show(LocalizationManager.L("All flights completed"), LocalizationManager.L("ProceedNextDayReminder"), LocalizationManager.L("OK"), null, (ok) =>
                    {
                        if (FormManager.me.formAdministration.SelectedGroup == EAdminGroup.Driving)
                            MainGame.me.ActivateLastVehicle();
                    }, false, true);
                }
                TutorialManager.StartTutorial<FlightCompleteTutorial>();
            }
            if (m_xPlane.currentFlight == this)
                m_xPlane.currentFlight = null;
            // Only arrivals are completed here; departures are completed when the takeoff airstrip
            // accepts the plane.
            if (m_eDirection == EFlightDirection.Arrival)
                SetFlightStatus(EFlightStatus.Completed);
        }
		// Hands the plane to the departure when the arrival's work is done and the departure's
		// status comes before Boarding in the enum. Boarding then re-bases the departure's task
		// times.
		if ((m_bTasksCompleted || m_iLastTaskDone >= m_axTask.Count) && m_eDirection == EFlightDirection.Arrival && m_xOtherFlight != null && m_xOtherFlight.m_eFlightStatus < EFlightStatus.Boarding)
		{
			m_xPlane.currentFlight = m_xOtherFlight;
			m_xOtherFlight.SetFlightStatus (EFlightStatus.Boarding);
		}
		// Departures are already Completed when takeoff starts, so the branch below cannot see the
		// animation end; this check catches it whatever the status.
		if (m_ePlaneState == EPlaneState.TakingOff && m_bAnimation && m_xPlane.PlaneAnimation == EPlaneAnimation.None)
		{
			m_bAnimation = false;
			SetPlaneState (EPlaneState.Delete);
		}
		// During landing, the plane's Landing animation marks the state. When the animation
		// returns to None, the airstrip is freed and the state becomes Landed, which starts the
		// drive to the taxi point or gate.
		if (m_eFlightStatus == EFlightStatus.Landing || m_eFlightStatus == EFlightStatus.Departing) 
		{
			if (m_xPlane.PlaneAnimation == EPlaneAnimation.None && m_bAnimation) 
			{
				if (m_ePlaneState == EPlaneState.Landing) 
				{
					m_bAnimation = false;
					m_xAirstrip.UnassignPlane (m_xPlane);
					SetPlaneState (EPlaneState.Landed);
				}
				if (m_ePlaneState == EPlaneState.TakingOff)
				{
					m_bAnimation = false;
					SetPlaneState (EPlaneState.Delete);
				}
			}
			if (m_xPlane.PlaneAnimation == EPlaneAnimation.Landing && m_ePlaneState != EPlaneState.Landing) 
			{
				m_bAnimation = true;
				SetPlaneState (EPlaneState.Landing);
			}
		}
		if (m_xPlane.m_xAIVehicle != null) 
		{
			// Waits at the taxi point for the task whose area is named ActionTaxi. Once its main
			// step is active, the plane follows that crew's vehicle to the gate; if the task is
			// already completed, it goes unescorted.
			if (m_ePlaneState == EPlaneState.TaxiWait)
			{
				Vehicle xCarrier = null;
				foreach (TFlightTask xTask in m_axTask) 
				{
					if (xTask.m_xArea.name == "ActionTaxi") 
					{
						if (xTask.m_iActiveTask == xTask.m_iMainTask && xTask.GetActiveTask ().m_eStatus >= ETaskStatus.Active) 
						{
							xCarrier = xTask.m_xVehicle;
							break;
						} 
						else 
						{
							if (xTask.m_bCompleted)
							{
								NavigatePlaneToTheGate ();
								m_eTarget = EPlaneTarget.Gate;
							}
						}
					}
				}
				if (xCarrier != null) 
				{
					NavigatePlaneToTheGate (xCarrier.transform, xCarrier.m_bAI);
					m_eTarget = EPlaneTarget.Gate;
                }
			}
            // After a carrier pushback, the plane waits until every task is past its last step
            // before driving to takeoff.
            if (m_ePlaneState == EPlaneState.WaitForDriveToTakeOff && m_iLastTaskDone >= m_axTask.Count)
				SetPlaneState (EPlaneState.DriveToTakeOff);
			// The AI route has finished; what happens next depends on the leg's target.
			if (m_ePlaneState == EPlaneState.Driving && m_xPlane.m_xAIVehicle.m_xGameAIVehicle.m_bDone) 
			{
				switch (m_eTarget) 
				{
				case EPlaneTarget.Taxi:
					SetPlaneState (EPlaneState.TaxiWait);
					break;
				case EPlaneTarget.Gate:
					SetPlaneState (EPlaneState.Arrived);
					m_xPlane.m_xAIVehicle.m_xGameAIVehicle.SetFollow (null, false);
					break;
				case EPlaneTarget.BackOff:
					if (m_xPlane.m_xAttachedCarrier != null)
					{
						// Ends the carrier's active pushback step and detaches it before the
						// remaining tasks are waited for.
						m_xPlane.m_xAttachedCarrier.m_xGameVehicle.m_xTask.m_xFlightTask.GetActiveTask().SetStatus (ETaskStatus.Done);
						m_xPlane.Detachvehicle();
						SetPlaneState (EPlaneState.WaitForDriveToTakeOff);
					}else
						SetPlaneState (EPlaneState.DriveToTakeOff);
					break;
				case EPlaneTarget.TakeOff:
					// While the airstrip refuses, the state stays Driving, so this is retried
					// every tick.
					if (m_xAirstrip.AssignPlane (m_xPlane)) {
						m_bAnimation = true;
						SetFlightStatus (EFlightStatus.Completed);
						SetPlaneState (EPlaneState.ReadyToTakeOff);
					}
					break;
				}
			}
		}
		// Every task is updated each tick. For flights the player does not handle, AI crews start
		// where allowed. A sky bridge task takes the gate's bridge once, and the null check stops
		// a restart. Other tasks ask for a vehicle by area position and task type, and if none is
		// found they try again on the next tick.
		foreach (TFlightTask xTask in m_axTask)
		{
			xTask.Update ();
			if (!m_bUserHandled && xTask.CanAIStart ()) 
			{
                if (xTask.m_xArea.Task == ETaskType.SkyBridge)
                {
                    if (xTask.m_xFlight.m_xGateSetup.m_xSkyBridge != null && xTask.m_xSkyBridge == null)
                    {
                        xTask.m_bAI = true;
                        xTask.m_xSkyBridge = xTask.m_xFlight.m_xGateSetup.m_xSkyBridge;
                        xTask.m_xSkyBridge.m_xGameSkyBridge.AIStart(xTask.GetActiveArea().m_xActionTarget.transform,
                            xTask);
                        xTask.m_xVehicle = xTask.m_xSkyBridge.m_xVehicle;
                    }
                }
                else
                {
                    TVehicle xVehicle = MainGame.me.VehicleFind(xTask.m_xArea.transform.position, xTask.m_xArea.Task);
                    if (xVehicle == null)
                        continue;
                    xTask.StartAI(xVehicle.m_xVehicle);
                }
			}
		}
	}

	/// <summary>
	/// Recounts progress from the sub-task statuses. Canceled tasks count as finished, but their
	/// sub-tasks are left out of the totals. Example: 4 sub-tasks with the first three Done add 3
	/// done and 4 total, and count the task as finished because the third is flagged last.
	/// </summary>
	public void UpdateDoneCount ()
	{
		int iDone = 0;
		int iTotal = 0;
		int iDoneTasks = 0;
		for (int iTask = 0; iTask < m_axTask.Count; ++iTask) 
		{
			if (m_axTask [iTask].m_bCanceled) 
			{
				++iDoneTasks;
				continue;
			}
			iTotal += m_axTask [iTask].m_axTask.Count;
			if (m_axTask [iTask].m_bCompleted) {
				iDone += m_axTask [iTask].m_axTask.Count;
				++iDoneTasks;
			} 
			else
			{
				bool bLastTask = false;
				for (int iSubTask = 0; iSubTask < m_axTask [iTask].m_axTask.Count; ++iSubTask) 
				{
					if (m_axTask [iTask].m_axTask [iSubTask].m_eStatus >= ETaskStatus.Done)
					{
						++iDone;
						if (m_axTask [iTask].m_axTask [iSubTask].m_bLastTask)
							bLastTask = true;
					}
				}
				if (bLastTask)
					++iDoneTasks;
			}
		}
		m_iTaskDone = iDone;
		m_iTaskTotal = iTotal;
		m_iLastTaskDone = iDoneTasks;
	}

	/// <summary>
	/// Restores the plain values and rebuilds the tasks, registering them with gameState. Object
	/// references are left for LinkData, which pairs tasks with saved entries by index and so needs
	/// this list first. Enum strings that fail to parse fall back to the given defaults.
	/// </summary>
	public void LoadData (TGameState gameState, FlightData flightData)
	{
		m_xLinkId.m_sType = "Flight";
		m_xLinkId.m_sId = flightData.guid;
		m_sName = flightData.name;
		m_sCity = flightData.city;
		m_bUserHandled = flightData.userHandled;
        m_bFirstTaskActivated = flightData.firstTaskActivated;
		m_fPay = flightData.pay;
		m_xTime = flightData.time;
        m_xGateTime = flightData.gateTime;
		m_iPassengers = flightData.passengers;
		m_eDirection = TSaveLoadManager.GetEnum<EFlightDirection>(flightData.direction, EFlightDirection.Arrival);
		m_eType = TSaveLoadManager.GetEnum<EFlightType>(flightData.type, EFlightType.Passengers);
		m_eFlightStatus = TSaveLoadManager.GetEnum<EFlightStatus>(flightData.flightStatus, EFlightStatus.InAir);
		m_axTask.Clear ();
		if (flightData.flightTasks != null) 
		{
			for (int iTask = 0; iTask < flightData.flightTasks.Count; ++iTask) 
			{
				TFlightTask xTask = new TFlightTask ();
				xTask.LoadData (flightData.flightTasks [iTask]);
				xTask.m_xFlight = this;
				gameState.Register (xTask);
				m_axTask.Add (xTask);
			}
		}
		m_bTaxiTask = flightData.taxiTask;
		m_iTaskTotal = flightData.taskTotal;
		m_iTaskDone = flightData.taskDone;
		m_iOptionalTaskCanceled = flightData.optionalTaskCanceled;
		m_bTasksCompleted = flightData.tasksCompleted;
		m_iLastTaskDone = flightData.lastTaskDone;
		m_eTarget = TSaveLoadManager.GetEnum<EPlaneTarget>(flightData.target, EPlaneTarget.None);
		m_ePlaneState = TSaveLoadManager.GetEnum<EPlaneState>(flightData.planeState, EPlaneState.Idle);
		m_bAnimation = flightData.animation;
	}
		
	/// <summary>
	/// Resolves saved guids into objects. Tasks are linked by index up to the shorter of the two
	/// lists.
	/// </summary>
	public void LinkData (TGameState gameState, FlightData flightData)
	{
		m_xAgency = gameState.GetItemForGuid<Agency> (flightData.agencyGuid);
		m_xGateSetup = gameState.GetItemForGuid<AirportGateSetup> (flightData.gateSetupGuid);
		m_xAirstrip = gameState.GetItemForGuid<AirstripPart> (flightData.airstripPartGuid);
		m_xPlane = gameState.GetItemForGuid<Plane> (flightData.planeGuid);
		m_xOtherFlight = gameState.GetItemForGuid<TFlight> (flightData.otherFlightGuid);
		if (flightData.flightTasks != null) 
		{
			for (int iTask = 0; iTask < m_axTask.Count; ++iTask) 
			{
				if (iTask < flightData.flightTasks.Count)
					m_axTask [iTask].LinkData (gameState, flightData.flightTasks [iTask]);
				else
					break;
			}
		}
		if (m_xPlane != null)
			m_xPlane.transform.name = m_xPlane.Name + " " + m_sName;
		if (m_xPlane != null && m_xGateSetup != null) 
		{
			// SetParent keeps the world pose by default, so the saved local position and rotation
			// are put back afterwards relative to the gate.
			Vector3 vP = m_xPlane.transform.localPosition;
			Quaternion vQ = m_xPlane.transform.localRotation;
			m_xPlane.transform.SetParent (m_xGateSetup.transform);
			m_xPlane.transform.localPosition = vP;
			m_xPlane.transform.localRotation = vQ;
		}
	}

	/// <summary>
	/// Enums are stored as names that LoadData parses back. A reference is written as a guid only
	/// when it is set, otherwise that field keeps its default.
	/// </summary>
	public FlightData GetSaveData ()
	{
		FlightData xData = new FlightData ();
		{
			xData.version = 0;

			xData.guid = m_xLinkId.m_sId;
			xData.name = m_sName;
			xData.city = m_sCity;
			xData.userHandled = m_bUserHandled;
            xData.firstTaskActivated = m_bFirstTaskActivated;
			xData.pay = m_fPay;
			xData.time = m_xTime;
            xData.gateTime = m_xGateTime;
            xData.passengers = m_iPassengers;
			xData.direction = m_eDirection.ToString();
			xData.type = m_eType.ToString();
			xData.flightStatus = m_eFlightStatus.ToString();
			xData.flightTasks = new List<FlightTaskData> ();
			for (int iTask = 0; iTask < m_axTask.Count; ++iTask) 
			{
				xData.flightTasks.Add (m_axTask [iTask].GetSaveData ());
			}
			xData.taxiTask = m_bTaxiTask;
			xData.taskTotal = m_iTaskTotal;
			xData.taskDone = m_iTaskDone;
			xData.optionalTaskCanceled = m_iOptionalTaskCanceled;
			xData.tasksCompleted = m_bTasksCompleted;
			xData.lastTaskDone = m_iLastTaskDone;
			xData.target = m_eTarget.ToString();
			xData.planeState = m_ePlaneState.ToString();
			xData.animation = m_bAnimation;

			if (m_xAgency != null)
				xData.agencyGuid = m_xAgency.m_xLinkId.m_sId;
			if (m_xGateSetup != null)
				xData.gateSetupGuid = m_xGateSetup.m_xLinkId.m_sId;
			if (m_xAirstrip != null)
				xData.airstripPartGuid = m_xAirstrip.m_xLinkId.m_sId;
			if (m_xPlane != null)
				xData.planeGuid = m_xPlane.m_xLinkId.m_sId;
			if (m_xOtherFlight != null)
				xData.otherFlightGuid = m_xOtherFlight.m_xLinkId.m_sId;
		}
		return xData;
	}
}
