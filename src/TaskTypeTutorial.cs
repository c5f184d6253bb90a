using UnityEngine;

/// <summary>
/// Implements a tutorial sequence covering both the requirements and the task.
/// </summary>
public class TaskTypeTutorial : Tutorial
{
    /// <summary>
    /// Whether the tutorial should stop on missing requirements.
    /// </summary>
    private bool completeMissingRequirements = false;

    /// <summary>
    /// Whether the task has requirements.
    /// </summary>
    /// <remarks>
    /// Used to detect if more vehicles become available. 
    /// </remarks>
    private bool hasRequirements = false;

    /// <summary>
    /// Whether a vehicle was assigned to the task.
    /// </summary>
    private bool vehicleAssigned = false;

    /// <summary>
    /// Whether a main task has started.
    /// </summary>
    private bool mainTaskReached = false;

    /// <summary>
    /// Whether a main task has finished.
    /// </summary>
    private bool mainTaskFinished = false;

    /// <summary>
    /// Corresponding task.
    /// </summary>
    private TFlightTask flightTask;

    /// <summary>
    /// Task type.
    /// </summary>
    [SerializeField]
    private ETaskType taskType = ETaskType.Other;
    
    /// <summary>
    /// Starts the tutorial for the task's type.
    /// </summary>
    /// <param name="flightTask">Flight task.</param>
    public static void StartTutorial(TFlightTask flightTask)
    {
        if (flightTask == null)
        {
            return;
        }

        // One tutorial instance exists per task type; a start for another task of the same type is
        // ignored while one is active.
        TaskTypeTutorial tutorial = TutorialManager.GetTaskTypeTutorial(flightTask.m_xArea.Task);
        if (tutorial != null && !tutorial.IsActive())
        {
            tutorial.flightTask = flightTask;
            tutorial.StartTutorial();
        }
    }

    /// <summary>
    /// Completes the tutorial for the task's type.
    /// </summary>
    /// <param name="flightTask">Flight task.</param>
    public static void CompleteTutorial(TFlightTask flightTask)
    {
        if (flightTask == null)
        {
            return;
        }

        TaskTypeTutorial tutorial = TutorialManager.GetTaskTypeTutorial(flightTask.m_xArea.Task);
        // Only the task that started the tutorial can complete it.
        if (tutorial != null && tutorial.flightTask == flightTask)
        {
            // Completion sets the flag for whichever variant is running; finishing the
            // missing-requirements variant leaves the main one still available.
            if (tutorial.hasRequirements)
            {
                tutorial.complete = true;
            }
            else
            {
                tutorial.completeMissingRequirements = true;
            }

            if (FormManager.me.formTutorial.isShowing(tutorial))
            {
                FormManager.me.formTutorial.Hide();
            }
        }
    }

    /// <summary>
    /// Gets the type of the task.
    /// </summary>
    /// <value>The type of the task.</value>
    public ETaskType TaskType
    {
        get
        {
            return taskType;
        }
    }
    
    /// <summary>
    /// Starts the tutorial.
    /// </summary>
    override public void StartTutorial()
    {
        // There is no Complete() check here; each variant checks its own completion flag below.
        if (IsActive())
        {
            return;
        }

        // Store whether requirements exist, and start the matching variant unless it was already completed.
        hasRequirements = CheckHasRequirements();

        if (hasRequirements)
        {
            if (Complete())
            {
                return;
            }

            started = true;
            complete = false;
        }

        if (!hasRequirements)
        {
            if (completeMissingRequirements)
            {
                return;
            }

            started = true;
            completeMissingRequirements = false;
        }
    }

    /// <summary>
    /// Checks whether the tutorial is in a state where the player could be working.
    /// </summary>
    /// <returns><c>true</c> if the player could be working; otherwise, <c>false</c>.</returns>
    override public bool IsActive()
    {
        if (!hasRequirements)
        {
            // The missing-requirements variant tracks its own completion flag instead of the
            // shared one.
            return started && !completeMissingRequirements;
        }

        return base.IsActive();
    }

    /// <summary>
    /// Gets the form position.
    /// </summary>
    /// <returns>The form position.</returns>
    override public ETutorialPosition GetFormPosition()
    {
        return ETutorialPosition.Right;
    }

    /// <summary>
    /// Gets the form title.
    /// </summary>
    /// <returns>The form title.</returns>
    override public string GetFormTitle()
    {
        // Localization keys are built from the enum name, so renaming an ETaskType member needs
        // matching keys.
        return LocalizationManager.L("tutorial_tasktype_title_" + taskType.ToString());
    }

    /// <summary>
    /// Gets the form description.
    /// </summary>
    /// <returns>The form description.</returns>
    override public string GetFormDescription()
    {
        if (!hasRequirements)
        {
            return LocalizationManager.L("tutorial_tasktype_description_" + taskType.ToString() + "_missingrequirements");
        }

        if (mainTaskFinished)
        {
            return LocalizationManager.L("tutorial_tasktype_description_" + taskType.ToString() + "_finished");
        }
        
        if (mainTaskReached)
        {
            return LocalizationManager.L("tutorial_tasktype_description_" + taskType.ToString() + "_main");
        }

        if (vehicleAssigned)
        {
            return LocalizationManager.L("tutorial_tasktype_description_" + taskType.ToString() + "_vehicle");
        }

        return LocalizationManager.L("tutorial_tasktype_description_" + taskType.ToString());
    }

    /// <summary>
    /// Called per-frame.
    /// </summary>
    override protected void Update()
    {
        if (!TutorialManager.TutorialsActive && IsActive())
        {
            if (FormManager.me.formTutorial.isShown())
            {
                FormManager.me.formTutorial.Hide();
            }

            if (hasRequirements)
            {
                complete = true;
            }
            else
            {
                completeMissingRequirements = true;
            }
        }

        if (IsActive())
        {
            bool show = false;

            // The panel shows only while the gate form is open and focused.
            if (FormManager.me.formGate.isShown() && FormManager.me.formGate.HasInputFocus())
            {
                TFlightTask currentTask = FormManager.me.formGate.GetSelectedTask();

                if (currentTask != null)
                {
                    if (currentTask == flightTask)
                    {
                        bool change = false;
                        show = true;

                        if (!vehicleAssigned && currentTask.m_xVehicle != null)
                        {
                            vehicleAssigned = true;
                            change = true;
                        }

                        TTask task = currentTask.GetMainTask();
                        if (task != null)
                        {
                            // These statuses come after the main work, so reaching them marks both
                            // reached and finished even if PerformingTask was never observed.
                            if (task.m_eStatus == ETaskStatus.AIDrivingToGaragePark || task.m_eStatus == ETaskStatus.AIReverseToAreaExit || task.m_eStatus == ETaskStatus.Completed || task.m_eStatus == ETaskStatus.Done)
                            {
                                if (!mainTaskReached || !mainTaskFinished)
                                {
                                    change = true;
                                }

                                mainTaskReached = true;
                                mainTaskFinished = true;
                            }

                            if (task.m_eStatus == ETaskStatus.PerformingTask)
                            {
                                if (!mainTaskReached)
                                {
                                    change = true;
                                }

                                mainTaskReached = true;
                            }
                        }

                        // Requirements are rechecked each frame; a change switches variants, and
                        // the panel is hidden if the new variant is already complete.
                        bool newHasRequirements = CheckHasRequirements();
                        if (newHasRequirements != hasRequirements)
                        {
                            hasRequirements = newHasRequirements;
                            change = true;

                            if (!IsActive())
                            {
                                show = false;
                            }
                        }

                        if (change && FormManager.me.formTutorial.isShowing(this))
                        {
                            FormManager.me.formTutorial.Show(this);
                        }
                    }
                    else if (currentTask.m_xArea.Task == taskType)
                    {
                        show = true;
                    }
                }
            }

            if (show != FormManager.me.formTutorial.isShowing(this))
            {
                if (show)
                {
                    FormManager.me.formTutorial.Show(this);
                }
                else
                {
                    FormManager.me.formTutorial.Hide();
                }
            }
        }
    }

    /// <summary>
    /// Called to check whether the task has any requirements.
    /// </summary>
    /// <returns><c>true</c> if requirements exist; otherwise <c>false</c>.</returns>
    private bool CheckHasRequirements()
    {
        // Sky bridge is always treated as having requirements.
        if (taskType == ETaskType.SkyBridge)
        {
            return true;
        }
               
        // Go through the vehicles to see if any exists for the current task type.
        bool hasRequirements = false;
        for (int index = 0; index < VehicleManager.me.m_axVehicle.Count; index++)
        {
            TVehicle tVehicle = VehicleManager.me.m_axVehicle[index];

            // Check the vehicle's task type, that its object exists and that its rent is not due.
            if (tVehicle.TaskType == taskType && tVehicle.m_xVehicle != null && tVehicle.m_eStatus != EVehicleStatus.RentDue)
            {
                // Check whether the player can drive this vehicle.
                if (tVehicle.m_xVehicle.Requirements.Check(PersonnelManager.me.m_xPlayer))
                {
                    hasRequirements = true;
                    break;
                }

                // Check whether any personnel can drive this vehicle.
                for (int helperIndex = 0; helperIndex < PersonnelManager.me.m_axPersonnel.Count; helperIndex++)
                {
                    TPersonnel personnel = PersonnelManager.me.m_axPersonnel[helperIndex];

                    if (tVehicle.m_xVehicle.Requirements.Check(personnel))
                    {
                        hasRequirements = true;
                        break;
                    }
                }

                if (hasRequirements)
                {
                    break;
                }
            }
        }

        return hasRequirements;
    }
    
    /// <summary>
    /// Loads the data.
    /// </summary>
    /// <param name="tutorialData">Tutorial data.</param>
    override public void LoadData(TutorialData tutorialData)
    {
        // hasRequirements is not saved; it is set again on the next start or Update.
        base.LoadData(tutorialData);

        if (tutorialData.data != null && tutorialData.data is TaskTypeTutorialData)
        {
            TaskTypeTutorialData data = (TaskTypeTutorialData)tutorialData.data;

            completeMissingRequirements = data.completeMissingRequirements;
            vehicleAssigned = data.vehicleAssigned;
            mainTaskReached = data.mainTaskReached;
            mainTaskFinished = data.mainTaskFinished;
        }
    }

    /// <summary>
    /// Links the data.
    /// </summary>
    /// <param name="gameState">Game state.</param>
    /// <param name="tutorialData">Tutorial data.</param>
    override public void LinkData(TGameState gameState, TutorialData tutorialData)
    {
        base.LinkData(gameState, tutorialData);

        if (tutorialData.data != null && tutorialData.data is TaskTypeTutorialData)
        {
            TaskTypeTutorialData data = (TaskTypeTutorialData)tutorialData.data;

            flightTask = gameState.GetItemForGuid(data.flightTaskGuid, (TFlightTask)null);
        }
    }

    /// <summary>
    /// Gets the save data.
    /// </summary>
    /// <returns>The save data.</returns>
    override public TutorialData GetSaveData()
    {
        TutorialData data = base.GetSaveData();

        TaskTypeTutorialData taskData;
        taskData = new TaskTypeTutorialData();

        taskData.completeMissingRequirements = completeMissingRequirements;
        taskData.vehicleAssigned = vehicleAssigned;
        taskData.mainTaskReached = mainTaskReached;
        taskData.mainTaskFinished = mainTaskFinished;

        // Without a task the guid is left unset, and LinkData then resolves no task.
        if (flightTask != null)
        {
            taskData.flightTaskGuid = flightTask.m_xLinkId.m_sId;
        }

        data.data = taskData;

        return data;
    }
}
