/*
 * Drives one step of a flight's ground handling through a status machine. Update is called
 * repeatedly and dispatches on m_eStatus, moving the task from Inactive through Idle, Active,
 * ReadyToPerformTask, PerformingTask and Done to Completed, while AI-run tasks also step through
 * driving states in AITaskUpdate. Every status change goes through SetStatus, which lets the
 * area's task-work hook veto it, applies the side effects of the new state and marks the flight
 * task and flight as changed. Gate-removal areas bypass the normal flow through SpecialGateCheck,
 * and a task may pass its vehicle to the linked flight's matching task. LoadData, LinkData and
 * GetSaveData persist the status, timers, tag and area.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

public class TTask
{
    /// <summary>
    /// Area slot for this task; Activate allocates it when it is not yet valid, and both Deactivate
    /// and the Completed status release it.
    /// </summary>
    public TActionArea  m_xArea = new TActionArea();

    public ETaskStatus  m_eStatus;

    public TFlightTask  m_xFlightTask;

    /// <summary>
    /// Required work time in game seconds; m_fTaskTime below accumulates in WorkProgress and is
    /// clamped to this value when the work finishes.
    /// </summary>
    public float        m_fTaskDuration; //Sec
    public float        m_fTaskTime;

    public bool   m_bMainTask;
    public bool   m_bLastTask;

    public ETaskTag m_eTag;

    /// <summary>
    /// Game time of the last WorkProgress step, reset on entering PerformingTask so the timer
    /// counts only time spent performing.
    /// </summary>
    DateTime    m_xLastTaskTime;

    /// <summary>
    /// Allocates the area if needed and binds the flight task to it; returns false when no area can
    /// be allocated, and SetStatus then leaves the status untouched.
    /// </summary>
    bool Activate()
    {
        if (!m_xArea.isValid())
        {
            if (!m_xArea.Allocate(this))
            {
                return false;
            }
        }

        // The first task activated for a user-handled flight pauses the game once; the flag keeps
        // later tasks of that flight from pausing again.
        if (m_xFlightTask.m_xFlight.m_bUserHandled && !m_xFlightTask.m_xFlight.m_bFirstTaskActivated)
        {
            m_xFlightTask.m_xFlight.m_bFirstTaskActivated = true;
            MainGame.me.Game.SetGameSpeed(EGameSpeed.Pause);
        }

        m_xFlightTask.m_bActive = true;
        m_xArea.GetArea().AssignFlight(m_xFlightTask);

        return true;
    }

    public void Deactivate()
    {
        m_xArea.Release();
    }

    /// <summary>
    /// Applies the area's cargo visibility rule to the vehicle's main cargo and sub cargo; enum
    /// values not listed here leave the cargo as it is.
    /// </summary>
    public void ExecuteCargoTask(ECargoTask eCargoTask)
    {
        switch (eCargoTask)
        {
            case ECargoTask.HideAllWhenDone:
                m_xFlightTask.m_xVehicle.CargoHideAll(ETaskCargoType.SubCargo);
                m_xFlightTask.m_xVehicle.CargoHideAll(ETaskCargoType.Main);
                break;

            case ECargoTask.ShowAllWhenDone:
                m_xFlightTask.m_xVehicle.CargoShowAll(ETaskCargoType.Main);
                m_xFlightTask.m_xVehicle.CargoShowAll(ETaskCargoType.SubCargo);
                break;

            case ECargoTask.ShowOnlyMainWhenDone:
                m_xFlightTask.m_xVehicle.CargoShowAll(ETaskCargoType.Main);
                m_xFlightTask.m_xVehicle.CargoHideAll(ETaskCargoType.SubCargo);
                break;
        }
    }

    public void SetStatus(ETaskStatus eStatus)
    {
        // Requests for the current status are ignored, so per-state side effects and change
        // notifications run once per transition.
        if (m_eStatus == eStatus)
        {
            return;
        }

        ETaskStatus eOldStatus = m_eStatus;
        // The area's task-work hook may veto the change; on a veto nothing is applied and the
        // status stays as it was.
        if (m_xFlightTask.m_xArea.m_xTaskWork != null && !m_xFlightTask.m_xArea.m_xTaskWork.OnBeforeSetStatus(this, eStatus, eOldStatus))
        {
            return;
        }

        switch (eStatus)
        {
            case ETaskStatus.Active:
                // If allocation fails, the method returns before the status is stored, so the task
                // stays in its old state and UpdateIdle requests Active again on a later update.
                if (!Activate())
                {
                    return;
                }
                // An inherited vehicle is already at the area, so the task skips straight to
                // ReadyToPerformTask; the return stops this outer call from then overwriting that
                // status with Active. Gate-removal source areas are excluded.
                if (m_xFlightTask.m_bInheritedVehicle && m_xArea.m_xSourceArea.WorkType != EAreaWorkType.RemoveFromGate)
                {
                    SetStatus(ETaskStatus.ReadyToPerformTask);
                    return;
                }
                if (m_bLastTask && m_xFlightTask.m_xVehicle != null)
                {
                    m_xFlightTask.m_xVehicle.m_xGameVehicle.ResetVehicleOperation();
                }
                break;

            case ETaskStatus.ReadyToPerformTask:
                {
                    m_xFlightTask.m_bActive = false;
                    m_xFlightTask.m_bWorking = true;

                    // Only a user-handled flight whose vehicle was not inherited shows the
                    // warning; the inherited flag is cleared here so it affects only one
                    // activation.
                    if (!m_xFlightTask.m_bInheritedVehicle && m_xFlightTask.m_xFlight.m_bUserHandled)
                    {
                        FormManager.me.formWarning.Show(m_xFlightTask.m_xFlight.m_sName, LocalizationManager.L("Subtask ready"), EWarningType.Info);
                    }
                    m_xFlightTask.m_bInheritedVehicle = false;

                    m_xFlightTask.m_xVehicle.m_xGameVehicle.LockOnTask();
                }
                break;

            case ETaskStatus.PerformingTask:
                // Start point for WorkProgress; without it the first step would also count time
                // that passed before the task began performing.
                m_xLastTaskTime = MainGame.me.Game.Time;
                m_xFlightTask.CreateVisualization();
                break;

            case ETaskStatus.Done:
                m_xFlightTask.m_bWorking = false;
                m_xFlightTask.DeleteVisualization();
                // Arrival flights use the source area's arrival cargo rule, departures its
                // departure rule.
                ExecuteCargoTask(m_xFlightTask.m_xFlight.m_eDirection == EFlightDirection.Arrival ? m_xArea.m_xSourceArea.ArrivalCargoTask : m_xArea.m_xSourceArea.DepartureCargoTask);
                break;

            case ETaskStatus.Completed:
                m_xFlightTask.m_xVehicle.m_xGameVehicle.UnlockFromTask();
                m_xArea.Release();
                // The warning is skipped for the flight's last task: with three tasks it shows for
                // indices 0 and 1 but not for 2.
                if (m_xFlightTask.m_iActiveTask < m_xFlightTask.m_axTask.Count - 1 && m_xFlightTask.m_xFlight.m_bUserHandled)
                {
                    FormManager.me.formWarning.Show(m_xFlightTask.m_xFlight.m_sName, LocalizationManager.L("Subtask completed"), EWarningType.Info);
                }
                break;
        }

        // The new status is stored only after its side effects have run; then the done count and
        // change flags are refreshed and the after hook receives the new and old status.
        m_eStatus = eStatus;
        m_xFlightTask.m_xFlight.UpdateDoneCount();
        m_xFlightTask.m_xChanged.Set();
        m_xFlightTask.m_xFlight.m_xChanged.Set();

        if (m_xFlightTask.m_xArea.m_xTaskWork != null)
        {
            m_xFlightTask.m_xArea.m_xTaskWork.OnAfterSetStatus(this, eStatus, eOldStatus);
        }
        FormManager.me.formGate.Changed();
    }

    /// <summary>
    /// Per-tick driver: runs the handler for the current status and then, for AI tasks, the AI
    /// step, so both can change the status in the same call.
    /// </summary>
    public void Update()
    {
        switch (m_eStatus)
        {
            case ETaskStatus.Inactive:
                // Gate-removal areas take their own path; a true result means that path has
                // handled this tick.
                if (SpecialGateCheck())
                {
                    return;
                }

                //Check if action can be activated
                TFlight xFlight = m_xFlightTask.m_xFlight;

                // A dependent task stays inactive until its primary task has started.
                if (m_xFlightTask.m_xPrimaryTask != null && !m_xFlightTask.m_xPrimaryTask.m_bStarted)
                {
                    return;
                }

                // A scheduled start time moves the task to Idle; the activation switch below may
                // request Idle again, which SetStatus ignores as a repeat.
                if (m_xFlightTask.m_bTimeSet && MainGame.me.Game.Time >= m_xFlightTask.m_xTimeStart)
                {
                    SetStatus(ETaskStatus.Idle);
                }

                // Inactive to Idle: Landing, Landed and OnGate need an exact flight status match
                // here, while UpdateIdle accepts that status or any later one.
                switch (m_xArea.GetMainArea().Activation)
                {
                    case EActionActivation.Immediately:
                        SetStatus(ETaskStatus.Idle);
                        break;

                    case EActionActivation.PlaneTaxiWait:
                        if (xFlight.m_ePlaneState == EPlaneState.TaxiWait)
                        {
                            SetStatus(ETaskStatus.Idle);
                        }
                        break;

                    case EActionActivation.PlaneTaxi:
                        if (xFlight.m_ePlaneState == EPlaneState.Taxi)
                        {
                            SetStatus(ETaskStatus.Idle);
                        }
                        break;

                    case EActionActivation.PlaneBoarded:
                        if (xFlight.m_eFlightStatus >= EFlightStatus.Boarding)
                        {
                            SetStatus(ETaskStatus.Idle);
                        }
                        break;

                    case EActionActivation.PlaneLanding:
                        if (xFlight.m_eFlightStatus == EFlightStatus.Landing)
                        {
                            SetStatus(ETaskStatus.Idle);
                        }
                        break;

                    case EActionActivation.PlaneLanded:
                        if (xFlight.m_eFlightStatus == EFlightStatus.Landed)
                        {
                            SetStatus(ETaskStatus.Idle);
                        }
                        break;

                    case EActionActivation.PlaneOnGate:
                        if (xFlight.m_eFlightStatus == EFlightStatus.Arrived)
                        {
                            SetStatus(ETaskStatus.Idle);
                        }
                        break;
                        
                    case EActionActivation.AirplaneCarrier:
                        // Carrier activation waits until the flight's last task is done: with four
                        // tasks, m_iLastTaskDone must be at least 3.
                        if (xFlight.m_eFlightStatus == EFlightStatus.Arrived && xFlight.m_iLastTaskDone >= xFlight.m_axTask.Count - 1)
                        {
                            SetStatus(ETaskStatus.Idle);
                        }
                        break;
                }
                break;

            case ETaskStatus.Idle:
                UpdateIdle();
                break;

            case ETaskStatus.Active:
                UpdateActive();
                break;

            case ETaskStatus.ReadyToPerformTask:
                UpdateReadyToPerformTask();
                break;

            case ETaskStatus.PerformingTask:
                UpdatePerformingTask();
                break;

            case ETaskStatus.Done:
                UpdateDone();
                break;
        }

        if (m_xFlightTask.m_bAI)
        {
            AITaskUpdate();
        }
    }

    /// <summary>
    /// Idle to Active: each activation rule compares the flight or plane state with its threshold
    /// using &gt;=, relying on enum order, so a flight already past the trigger state still
    /// activates.
    /// </summary>
    public void UpdateIdle()
    {
        TFlight xFlight = m_xFlightTask.m_xFlight;

        switch (m_xArea.GetMainArea().Activation)
        {
            case EActionActivation.Immediately:
                SetStatus(ETaskStatus.Active);
                break;

            case EActionActivation.PlaneLanding:
                if (xFlight.m_eFlightStatus >= EFlightStatus.Landing)
                {
                    SetStatus(ETaskStatus.Active);
                }
                break;

            case EActionActivation.PlaneLanded:
                if (xFlight.m_eFlightStatus >= EFlightStatus.Landed)
                {
                    SetStatus(ETaskStatus.Active);
                }
                break;

            case EActionActivation.PlaneOnGate:
                if (xFlight.m_eFlightStatus >= EFlightStatus.Arrived)
                {
                    SetStatus(ETaskStatus.Active);
                }
                break;

            case EActionActivation.PlaneBoarded:
                if (xFlight.m_eFlightStatus >= EFlightStatus.Boarding)
                {
                    SetStatus(ETaskStatus.Active);
                }
                break;

            case EActionActivation.PlaneTaxiWait:
                if (xFlight.m_ePlaneState >= EPlaneState.TaxiWait)
                {
                    SetStatus(ETaskStatus.Active);
                }
                break;

            case EActionActivation.PlaneTaxi:
                if (xFlight.m_ePlaneState >= EPlaneState.Taxi)
                {
                    SetStatus(ETaskStatus.Active);
                }
                break;

            // Waits for the named dependent area to be parked on this flight; the next case waits
            // for that area to be done instead.
            case EActionActivation.DependendAreaParked:
                {
                    if (xFlight.isAreaParked(m_xArea.GetMainArea().DependendArea))
                    {
                        SetStatus(ETaskStatus.Active);
                    }
                }
                break;

            case EActionActivation.DependendAreaDone:
                {
                    if (xFlight.isAreaDone(m_xArea.GetMainArea().DependendArea))
                    {
                        SetStatus(ETaskStatus.Active);
                    }
                }
                break;
                
            case EActionActivation.AirplaneCarrier:
                if (xFlight.m_iLastTaskDone >= xFlight.m_axTask.Count - 1)
                {
                    SetStatus(ETaskStatus.Active);
                }
                break;
        }
    }

    /// <summary>
    /// Applies only to user-handled flights. Once the vehicle stands still in a valid parking
    /// position for the area, and hits the action target when one is defined, the task becomes
    /// ReadyToPerformTask and the gate form opens.
    /// </summary>
    public void UpdateActive()
    {
        Vehicle xVehicle = m_xFlightTask.m_xVehicle;

        if (SpecialGateCheck())
        {
            return;
        }

        if (xVehicle == null)
        {
            return;
        }

        if (!m_xFlightTask.m_xFlight.m_bUserHandled)
        {
            return;
        }

        if (m_xArea.GetArea().ValidVehicleParkingPosition(xVehicle))
        {
            // A follow-me vehicle on a wait-for-parked area keeps waiting while the plane has not
            // yet arrived.
            if (m_xArea.GetArea().Task == ETaskType.FollowMe
                && m_xArea.GetArea().WorkType == EAreaWorkType.WaitForPlaneParked
                && m_xFlightTask.m_xFlight.m_eFlightStatus < EFlightStatus.Arrived)
            {
                return;
            }

            if (xVehicle.m_bStill)
            {
                bool bCheckActionTarget = false;
                bool bValidTarget = false;

                // Action targeting is checked only when both the area and the vehicle have an
                // action point; a miss returns and keeps the task Active.
                if (m_xArea.GetArea().m_xActionTarget != null && xVehicle.m_xActionPoint != null)
                {
                    bCheckActionTarget = true;
                    xVehicle.m_xGameVehicle.StartActionTargeting(false);

                    bValidTarget = m_xArea.GetArea().m_xActionTarget.CheckTarget(xVehicle.m_xActionPoint);
                }
                
                if (bCheckActionTarget && !bValidTarget)
                {
                    return;
                }

                xVehicle.m_xGameVehicle.StopActionTargeting(false);
                SetStatus(ETaskStatus.ReadyToPerformTask);
                ActivateGateForm();
            }
        }
        else
        {
            // Outside a valid position, any started vehicle operation and targeting are reset so
            // they begin again when the vehicle parks.
            xVehicle.m_xGameVehicle.ResetVehicleOperation();
            xVehicle.m_xGameVehicle.StopActionTargeting(false);
        }
    }
    //------------------------------------------------------------------------------
    public void ActivateGateForm()
    {
        // AI tasks never open the gate form.
        if (!m_xFlightTask.m_bAI)
        {
            MainGame.me.ActivateGate(m_xFlightTask.m_xFlight.m_xGateSetup.m_xGate, m_xFlightTask.m_xVehicle.m_xGameVehicle, m_xFlightTask.m_xFlight);
        }
    }

    /// <summary>
    /// Work starts only once the area's work-dependent area, if one is set, is parked on this
    /// flight.
    /// </summary>
    void UpdateReadyToPerformTask()
    {
        if (m_xArea.GetArea().WorkDependendArea != null)
        {
            if (m_xFlightTask.m_xFlight.isAreaParked(m_xArea.GetArea().WorkDependendArea))
            {
                SetStatus(ETaskStatus.PerformingTask);
            }
        }
        else
        {
            SetStatus(ETaskStatus.PerformingTask);
        }
    }

    void UpdatePerformingTask()
    {
        if (m_xArea.GetArea().WorkDependendArea != null)
        {
            // If the work-dependent area is no longer parked, the task falls back to
            // ReadyToPerformTask; the work switch below still runs in this same call.
            if (!m_xFlightTask.m_xFlight.isAreaParked(m_xArea.GetArea().WorkDependendArea))
            {
                SetStatus(ETaskStatus.ReadyToPerformTask);
            }
        }

        // Each work type defines when performing ends; SpecialCallback leaves that decision to the
        // task-work hook.
        switch (m_xArea.GetArea().WorkType)
        {
            case EAreaWorkType.SpecialCallback:
                if (m_xFlightTask.m_xArea.m_xTaskWork != null)
                {
                    m_xFlightTask.m_xArea.m_xTaskWork.OnWorkCallback(this);
                }
                break;

            case EAreaWorkType.TimeBased:
                // A secondary task finishes together with the primary's main task. It is done when
                // that task is past PerformingTask, or when that task's WorkProgress, advanced
                // here on its behalf, reaches the end.
                if (m_xArea.GetArea().SecondaryTask)
                {
                    TTask xTask = m_xFlightTask.m_xPrimaryTask.GetMainTask();
                    if (xTask.m_eStatus >= ETaskStatus.PerformingTask)
                    {
                        if (xTask.m_eStatus > ETaskStatus.PerformingTask || xTask.WorkProgress())
                        {
                            SetStatus(ETaskStatus.Done);
                        }
                    }
                    break;
                }
                // Time-based work ends inside WorkProgress, which sets Done itself.
                WorkProgress();
                break;

            case EAreaWorkType.UntilDependencyAreaDone:
                if (m_xFlightTask.m_xFlight.isAreaDone(m_xArea.GetArea().DependendArea))
                {
                    SetStatus(ETaskStatus.Done);
                }
                break;

            case EAreaWorkType.UntilPlaneParked:
                if (m_xFlightTask.m_xFlight.m_eFlightStatus >= EFlightStatus.Arrived)
                {
                    SetStatus(ETaskStatus.Done);
                }
                break;

            case EAreaWorkType.WaitForPlaneParked:
                if (m_xFlightTask.m_xFlight.m_eFlightStatus >= EFlightStatus.Arrived)
                {
                    SetStatus(ETaskStatus.Done);
                }
                break;
                
            case EAreaWorkType.LastTask:
                if (m_xFlightTask.m_xFlight.m_iLastTaskDone >= m_xFlightTask.m_xFlight.m_axTask.Count - 1)
                {
                    SetStatus(ETaskStatus.Done);
                }
                break;
                
            case EAreaWorkType.RemoveFromGate:
                SetStatus(ETaskStatus.Done);
                break;
        }
    }

    /// <summary>
    /// Adds the game time elapsed since the previous call and sets Done once the total exceeds the
    /// duration. Example: with a duration of 30 s and 28 s accumulated, 3 more seconds give 31 &gt;
    /// 30, so the time is clamped to 30, the task becomes Done and true is returned; exactly 30
    /// would not yet finish.
    /// </summary>
    bool WorkProgress()
    {
        m_fTaskTime += (float)(MainGame.me.Game.Time - m_xLastTaskTime).TotalSeconds;
        m_xLastTaskTime = MainGame.me.Game.Time;

        if (m_fTaskTime > m_fTaskDuration)
        {
            m_fTaskTime = m_fTaskDuration;
            SetStatus(ETaskStatus.Done);
            return true;
        }

        return false;
    }

    void UpdateDone()
    {
        // Non-AI tasks complete on the update after Done; AI tasks are completed from AITaskUpdate
        // after they drive away.
        if (!m_xFlightTask.m_bAI)
        {
            SetStatus(ETaskStatus.Completed);
        }
    }

    /// <summary>
    /// For an arrival flight linked to another flight, hands the vehicle, AI flag and sky bridge to
    /// that flight's task using the same area object, then marks this task Done. The area must not
    /// force gate removal, and both flights must share the user-handled flag unless the task is a
    /// sky bridge. Returns false when there is no matching task.
    /// </summary>
    bool InheritTask()
    {
        if (!m_xFlightTask.m_xArea.AlwaysRemoveFromGate
            && m_xFlightTask.m_xFlight.m_eDirection == EFlightDirection.Arrival
            && m_xFlightTask.m_xFlight.m_xOtherFlight != null
            && (m_xFlightTask.m_xFlight.m_bUserHandled == m_xFlightTask.m_xFlight.m_xOtherFlight.m_bUserHandled || m_xFlightTask.m_xArea.Task == ETaskType.SkyBridge))
        {
            bool bInherit = false;
            foreach (TFlightTask xFlightTask in m_xFlightTask.m_xFlight.m_xOtherFlight.m_axTask)
            {
                if (xFlightTask.m_xArea == m_xFlightTask.m_xArea)
                {
                    bInherit = true;
                    m_xFlightTask.m_bDeducedVehicle = true;
                    xFlightTask.AssignVehicle(m_xFlightTask.m_xVehicle, true);
                    xFlightTask.m_bAI = m_xFlightTask.m_bAI;
                    xFlightTask.m_xSkyBridge = m_xFlightTask.m_xSkyBridge;
                    break;
                }
            }
            if (bInherit)
            {
                SetStatus(ETaskStatus.Done);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Handles main areas of type RemoveFromGate and returns true for them, so callers skip their
    /// normal handling; other areas return false. The task first tries to pass its vehicle on;
    /// otherwise a sky bridge or a vehicle must leave the gate.
    /// </summary>
    bool SpecialGateCheck()
    {
        //Special Gate
        if (m_xArea.GetMainArea().WorkType == EAreaWorkType.RemoveFromGate)
        {
            if (InheritTask())
            {
                return true;
            }

            if (m_xFlightTask.m_xSkyBridge != null)
            {
                if (m_xFlightTask.m_bAI)
                {
                    // The AI sky bridge is started once, taking the gate's bridge and its vehicle;
                    // the task ends when the bridge reports done.
                    if (!m_xFlightTask.m_bAIstarted)
                    {
                        m_xFlightTask.m_bAIstarted = true;
                        m_xFlightTask.m_xSkyBridge = m_xFlightTask.m_xFlight.m_xGateSetup.m_xSkyBridge;
                        m_xFlightTask.m_xSkyBridge.m_xGameSkyBridge.AIStartBack();
                        m_xFlightTask.m_xVehicle = m_xFlightTask.m_xSkyBridge.m_xVehicle;
                    }
                    if (m_xFlightTask.m_xSkyBridge.m_xGameSkyBridge.m_bDone)
                    {
                        SetStatus(ETaskStatus.Done);
                    }
                    return true;
                }

                // A player-driven sky bridge counts as removed once its drive body is within 2
                // units of the removal area's marker.
                float fDistance = (m_xFlightTask.m_xSkyBridge.m_xBodyDrive.transform.position - m_xFlightTask.m_xArea.RemoveFromGate.GetArea().m_xMarker.transform.position).magnitude;
                
                if (fDistance < 2f)
                {
                    SetStatus(ETaskStatus.Done);
                    m_xFlightTask.m_xSkyBridge.StopSkyBridgeTask();
                    m_xFlightTask.m_xArea.RemoveFromGate.GetArea().UnassignFlight();

                    ActivateGateForm();
                }

                // On the first tick the flight is bound to the removal area and the task is
                // activated; if it already finished above, the status is no longer Inactive and
                // this step is skipped.
                if (m_eStatus == ETaskStatus.Inactive)
                {
                    m_xFlightTask.m_xArea.RemoveFromGate.GetArea().AssignFlight(m_xFlightTask);
                    SetStatus(ETaskStatus.Active);
                }

                return true;
            }
            else
            {
                // Without a sky bridge, AI tasks finish at once.
                if (m_xFlightTask.m_bAI)
                {
                    SetStatus(ETaskStatus.Done);
                    return true;
                }

                BoxCollider xGateCollider = m_xFlightTask.m_xFlight.m_xGateSetup.m_xGate.GetComponent<BoxCollider>();
                Bounds xBounds = xGateCollider.bounds;

                bool bDone = false;
                // A carrier vehicle is done when it is more than 40 units from the plane's front
                // wheels; any other vehicle is done when it leaves the gate's box collider bounds.
                if (m_xFlightTask.m_xVehicle.m_xGameVehicle.TaskType == ETaskType.AirplaneCarrier)
                {
                    if ((m_xFlightTask.m_xFlight.m_xPlane.m_xFrontWheels.transform.position - m_xFlightTask.m_xVehicle.transform.position).magnitude > 40f)
                    {
                        bDone = true;
                    }

                }
                else if (!xBounds.Contains(m_xFlightTask.m_xVehicle.transform.position))
                {
                    bDone = true;
                }

                if (bDone)
                {
                    m_xFlightTask.m_xVehicle.m_xGameVehicle.ClearNavigation();
                    SetStatus(ETaskStatus.Done);
                }

                if (m_eStatus == ETaskStatus.Inactive)
                {
                    SetStatus(ETaskStatus.Active);
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Advances AI tasks through their driving states. Sky bridge tasks only wait for the bridge to
    /// report done. Other tasks need a vehicle and a status past Idle; when the AI vehicle reports
    /// done, the current driving leg decides the next one.
    /// </summary>
    void AITaskUpdate()
    {
        if (m_xFlightTask.m_xArea.Task == ETaskType.SkyBridge)
        {
            if (m_xFlightTask.m_xSkyBridge != null && m_xFlightTask.m_xSkyBridge.m_xGameSkyBridge.m_bDone)
            {
                switch (m_eStatus)
                {
                    case ETaskStatus.Active:
                        SetStatus(ETaskStatus.ReadyToPerformTask);
                        break;

                    case ETaskStatus.Done:
                        SetStatus(ETaskStatus.Completed);
                        break;
                }
            }
            return;
        }

        if (m_xFlightTask.m_xVehicle == null)
        {
            return;
        }

        if (m_eStatus <= ETaskStatus.Idle)
        {
            return;
        }

        if (m_eStatus == ETaskStatus.Active)
        {
            // Queues both the enter point and the park position at once, so the status moves
            // directly to AIDrivingToTaskPark.
            NavigateDriveToTaskEnterAndThenPark();
        }

        if (m_xFlightTask.m_xVehicle.m_xAIVehicle.m_xGameAIVehicle.m_bDone)
        {
            switch (m_eStatus)
            {
                case ETaskStatus.AIDrivingToTaskEnter:
                    NavigateDriveToTaskPark();
                    break;

                case ETaskStatus.AIDrivingToTaskPark:
                    // The area is kept on the AI vehicle so the exit leg can use its reverse-exit
                    // setting and enter point.
                    m_xFlightTask.m_xVehicle.m_xAIVehicle.m_xActionArea = m_xArea.GetArea();
                    SetStatus(ETaskStatus.ReadyToPerformTask);
                    break;

                case ETaskStatus.AIReverseToAreaExit:
                    NavigateToGaragePark();
                    break;

                case ETaskStatus.AIDrivingToGaragePark:
                    // Arriving at the garage marks the vehicle parked and clears the task's
                    // parking reservation before completing.
                    m_xFlightTask.m_xVehicle.m_xGameVehicle.m_eStatus = EVehicleStatus.Parked;

                    //unassign ParkingSpace
                    m_xFlightTask.m_xParkingSpace = null;
                    SetStatus(ETaskStatus.Completed);
                    break;
            }
        }

        // After the work is done, a vehicle passed to the linked flight completes the task.
        // Otherwise a non-last gate-removal task with a parked vehicle completes, or else the
        // vehicle reverses out or heads to the garage.
        if (m_eStatus == ETaskStatus.Done)
        {
            if (!InheritTask())
            {
                if (!m_bLastTask && m_xArea.m_xSourceArea.WorkType == EAreaWorkType.RemoveFromGate && m_xFlightTask.m_xVehicle.m_xGameVehicle.m_eStatus == EVehicleStatus.Parked)
                {
                    SetStatus(ETaskStatus.Completed);
                }
                else if (m_xFlightTask.m_xVehicle.m_xAIVehicle.m_xActionArea.ReverseAreaExit)
                {
                    NavigateReverseToAreaExit();
                }
                else
                {
                    NavigateToGaragePark();
                }
            }
            else
            {
                SetStatus(ETaskStatus.Completed);
            }
        }
    }

    void NavigateDriveToTaskEnterAndThenPark()
    {
        Navigate(m_xArea.GetArea().m_xEnterPoint);
        // The second call appends the park leg to the path toward the enter point instead of
        // replacing it.
        Navigate(m_xArea.GetArea().transform, false, true, true);

        SetStatus(ETaskStatus.AIDrivingToTaskPark);
    }

    void NavigateDriveToTaskEnter()
    {
        Navigate(m_xArea.GetArea().m_xEnterPoint);
        SetStatus(ETaskStatus.AIDrivingToTaskEnter);
    }

    void NavigateDriveToTaskPark()
    {
        if (m_xArea.GetArea() != null)
        {
            Navigate(m_xArea.GetArea().transform, false, true);
        }
        SetStatus(ETaskStatus.AIDrivingToTaskPark);
    }

    void NavigateReverseToAreaExit()
    {
        ActionArea xArea = m_xFlightTask.m_xVehicle.m_xAIVehicle.m_xActionArea;
        if (xArea != null)
        {
            Navigate(xArea.m_xEnterPoint, true, true);
        }
        SetStatus(ETaskStatus.AIReverseToAreaExit);
    }

    /// <summary>
    /// Only the last task drives to a garage space; earlier tasks complete straight away.
    /// </summary>
    void NavigateToGaragePark()
    {
        if (!m_bLastTask)
        {
            //Drive back immediately
            SetStatus(ETaskStatus.Completed);
            return;
        }

        // Reuses the vehicle's existing space. Otherwise user flights search user parking, and AI
        // flights search through the AI company's return company (the company itself if it is one)
        // or general AI-return parking. A found space is recorded on the task, the vehicle and the
        // space.
        ParkingSpace xParkingSpace = m_xFlightTask.m_xVehicle.m_xGameVehicle.m_xParkingSpace;
        if (xParkingSpace == null)
        {
            if (m_xFlightTask.m_xFlight.m_bUserHandled)
            {
                xParkingSpace = MainGame.me.FindParkingSpace(m_xFlightTask.m_xVehicle.m_xGameVehicle.VehicleSize, EParkingUsage.User);
            }
            else
            {
                if (m_xFlightTask.m_xVehicle.m_xGameVehicle.m_xAICompany != null)
                {
                    AICompany xReturnCompany = m_xFlightTask.m_xVehicle.m_xGameVehicle.m_xAICompany;
                    if (!xReturnCompany.IsAIReturn())
                    {
                        xReturnCompany = xReturnCompany.ReturnCompany;
                    }

                    if (xReturnCompany != null)
                    {
                        xParkingSpace = xReturnCompany.FindParkingSpace(m_xFlightTask.m_xVehicle.m_xGameVehicle.VehicleSize, EParkingUsage.AIReturn);
                    }
                }
                else
                {
                    xParkingSpace = MainGame.me.FindParkingSpace(m_xFlightTask.m_xVehicle.m_xGameVehicle.VehicleSize, EParkingUsage.AIReturn);
                }
            }
            if (xParkingSpace != null)
            {
                m_xFlightTask.m_xParkingSpace = xParkingSpace;
                m_xFlightTask.m_xVehicle.m_xGameVehicle.m_xParkingSpace = xParkingSpace;
                xParkingSpace.m_xParkedVehicle = m_xFlightTask.m_xVehicle.m_xGameVehicle;
            }
        }

        // With no space found, the status is left unchanged.
        if (xParkingSpace != null)
        {
            Navigate(xParkingSpace.transform);
            SetStatus(ETaskStatus.AIDrivingToGaragePark);
        }
    }

    /// <summary>
    /// Builds road settings that fix the start and end headings (5 and 3 units long, ending along
    /// the target's forward) and sends the AI vehicle to the ground-projected target, either
    /// replacing or extending its path.
    /// </summary>
    void Navigate(Transform xTarget, bool bReverse = false, bool bDirectPath = false, bool bAddPath = false)
    {
        TRoadNavigationSettings xRoadNavigationSettings = new TRoadNavigationSettings();
        xRoadNavigationSettings.m_bUseStartDirection = true;
        xRoadNavigationSettings.m_bUseEndDirection = true;
        xRoadNavigationSettings.m_vEndDirection = xTarget.forward;

        xRoadNavigationSettings.m_fStartDirectionLength = 5f;
        xRoadNavigationSettings.m_fEndDirectionLength = 3f;
        xRoadNavigationSettings.m_fUseDirectPath = bDirectPath ? 1 : 0;

        AIVehicle xAIVehicle = m_xFlightTask.m_xVehicle.m_xAIVehicle;
        xAIVehicle.m_xGameAIVehicle.m_bReverse = bReverse;

        // Plane taxi tasks use the plane road network and the plane's turning radius at 75% of its
        // top speed, so a top speed of 20 becomes 15.
        if (m_eTag == ETaskTag.PlaneTaxi)
        {
            xRoadNavigationSettings.m_xRoadNavigation = MainGame.me.PlaneNavigation;
            xRoadNavigationSettings.m_fTopSpeed = m_xFlightTask.m_xFlight.m_xPlane.m_xAIVehicle.TopSpeed * 0.75f;
            xRoadNavigationSettings.m_fMinTurningRadius = m_xFlightTask.m_xFlight.m_xPlane.m_xAIVehicle.MinTurningRadius;
        }

        if (!bAddPath)
        {
            xAIVehicle.NavigateTo(MainGame.PutOnGround(xTarget.transform.position, true), xRoadNavigationSettings);
        }
        else
        {
            xAIVehicle.NavigateToAdd(MainGame.PutOnGround(xTarget.transform.position, true), xRoadNavigationSettings);
        }
        
    }

    public void LoadData(TaskData taskData)
    {
        // Enum fields are stored as names and read back with Inactive and None passed as defaults.
        m_eStatus = TSaveLoadManager.GetEnum(taskData.status, ETaskStatus.Inactive);
        m_xArea.LoadData(taskData.gameArea);

        m_fTaskDuration = taskData.taskDuration;
        m_fTaskTime = taskData.taskTime;

        m_bMainTask = taskData.mainTask;
        m_bLastTask = taskData.lastTask;

        m_eTag = TSaveLoadManager.GetEnum(taskData.tag, ETaskTag.None);
        // Restoring the last work time lets WorkProgress measure from the saved game time after
        // loading.
        m_xLastTaskTime = taskData.lastTaskTime;
    }

    /// <summary>
    /// Resolves the area's references against the game state, using the same gameArea record that
    /// LoadData read.
    /// </summary>
    public void LinkData(TGameState gameState, TaskData taskData)
    {
        m_xArea.LinkData(gameState, taskData.gameArea);
    } 

    public TaskData GetSaveData()
    {
        TaskData xTaskData = new TaskData();
        xTaskData.version = 0;
        xTaskData.status = m_eStatus.ToString();
        xTaskData.gameArea = m_xArea.GetSaveData();

        xTaskData.taskDuration = m_fTaskDuration;
        xTaskData.taskTime = m_fTaskTime;
        
        xTaskData.mainTask = m_bMainTask;
        xTaskData.lastTask = m_bLastTask;

        xTaskData.tag = m_eTag.ToString();
        xTaskData.lastTaskTime = m_xLastTaskTime;

        return xTaskData;
    }
}
