using Ralleno.UI;
using Rewired;
using System;
using UnityEngine;

/// <summary>
/// Implements a tutorial sequence covering the tasks screen.
/// </summary>
public class TasksTutorial : Tutorial
{
    /// <summary>
    /// Whether a task's options have been shown.
    /// </summary>
    private bool taskAvailable = false;

    /// <summary>
    /// Whether the form's gate is open.
    /// </summary>
    private bool formGateOpen = false;

    /// <summary>
    /// Last showed controller type.
    /// </summary>
    private Ralleno.UI.HelpResources.Type lastControllerType;

    /// <summary>
    /// Forces the tutorial to be disabled.
    /// </summary>
    public void ForceCompletion()
    {
        if (!IsActive())
        {
            return;
        }

        if (FormManager.me.formTutorial.isShown())
        {
            FormManager.me.formTutorial.Hide();
        }

        complete = true;

        FormManager.me.formAdministration.IsActive = true;
    }

    /// <summary>
    /// Called to check whether the next day button is enabled.
    /// </summary>
    /// <returns>Whether the next day button is enabled.</returns>
    public bool NextDayControlEnabled()
    {
        // The next day cannot be started while the player is still waiting for a task.
        return !IsActive();
    }

    /// <summary>
    /// Called to check whether controls over the gates are allowed.
    /// </summary>
    /// <returns><c>true</c> if gate controls are allowed; otherwise, <c>false</c>.</returns>
    public bool GateControlsAvailable()
    {
        // Gates stay locked until a task has appeared on one of the user's flights.
        return !IsActive() || taskAvailable;
    }

    /// <summary>
    /// Starts the tutorial.
    /// </summary>
    override public void StartTutorial()
    {
        if (IsActive() || Complete())
        {
            return;
        }

        // Must be during the first day, and on a flight.
        if (MainGame.me.Game.day != 0 || !TutorialManager.TutorialComplete<ControlsTutorial>() || !TutorialManager.TutorialComplete<HQTutorial>() || FlightManager.me.m_axUserFlight.Count == 0)
        {
            return;
        }

        started = true;
        complete = false;

        // Pause game
        MainGame.me.Game.SetGameSpeed(EGameSpeed.Pause);

        // Disable administration buttons
        FormManager.me.formAdministration.IsActive = false;

        // Hide gate
        FormManager.me.formGate.Hide();
        
        HelpIconManager.Instance.Refresh();
        // Cached so the waiting text matches the current controller; Update refreshes it each
        // frame.
        lastControllerType = HelpIconManager.ControllerType;

        FormManager.me.formTutorial.Show(this);
    }

    /// <summary>
    /// Returns whether a hint should be displayed.
    /// </summary>
    /// <returns><c>true</c> if the hint should be displayed; otherwise, <c>false</c>.</returns>
    override public bool ShowHint()
    {
        if (!IsActive() && !Complete() && MainGame.me.Game.day == 0 && TutorialManager.TutorialComplete<HQTutorial>() && FlightManager.me.m_axUserFlight.Count > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Updates the hint.
    /// </summary>
    /// <param name="formTutorialHint">Form tutorial hint.</param>
    override public void UpdateHint(FormTutorialTooltip formTutorialHint)
    {
        formTutorialHint.UpdateText(LocalizationManager.L("tutorial_tasks_title"), LocalizationManager.L("tutorial_tasks_hint"));
    }

    /// <summary>
    /// Gets the form position.
    /// </summary>
    /// <returns>The form position.</returns>
    override public ETutorialPosition GetFormPosition()
    {
        if (formGateOpen)
        {
            return ETutorialPosition.Right;
        }

        return ETutorialPosition.CenterLeft;
    }

    /// <summary>
    /// Gets the form title.
    /// </summary>
    /// <returns>The form title.</returns>
    override public string GetFormTitle()
    {
        return LocalizationManager.L("tutorial_tasks_title");
    }

    /// <summary>
    /// Gets the form description.
    /// </summary>
    /// <returns>The form description.</returns>
    override public string GetFormDescription()
    {
        if (taskAvailable)
        {
            return LocalizationManager.L("tutorial_tasks_description_taskavailable_opengate");
        }
        else if (lastControllerType == Ralleno.UI.HelpResources.Type.XboxOneGamepad)
        {
            return LocalizationManager.L("tutorial_tasks_description_waitfortask_xboxone");
        }
        else if (lastControllerType == Ralleno.UI.HelpResources.Type.PlayStation4Gamepad)
        {
            return LocalizationManager.L("tutorial_tasks_description_waitfortask_ps4");
        }
        else if (lastControllerType == Ralleno.UI.HelpResources.Type.GenericGamepad)
        {
            return LocalizationManager.L("tutorial_tasks_description_waitfortask_joystick");
        }

        return LocalizationManager.L("tutorial_tasks_description_waitfortask");
    }

    /// <summary>
    /// Called per-frame.
    /// </summary>
    override protected void Update()
    {
        // Losing every user flight also ends the tutorial, because no task can then appear.
        if (IsActive() && (!TutorialManager.TutorialsActive || FlightManager.me.m_axUserFlight.Count == 0))
        {
            if (FormManager.me.formTutorial.isShown())
            {
                FormManager.me.formTutorial.Hide();
            }

            complete = true;

            FormManager.me.formAdministration.IsActive = true;
        }

        if (IsActive())
        {
            bool change = false;

            HelpIconManager.Instance.Refresh();
            // A controller switch re-shows the panel so the button prompts in the text follow the
            // device.
            if (lastControllerType != HelpIconManager.ControllerType)
            {
                lastControllerType = HelpIconManager.ControllerType;
                change = true;
            }

            if (FormManager.me.formGate.isShown() != formGateOpen)
            {
                formGateOpen = FormManager.me.formGate.isShown();
                change = true;
            }

            // Scan the user flights for an available task.
            if (!taskAvailable)
            {
                for (int index = 0; index < FlightManager.me.m_axUserFlight.Count; index++)
                {
                    TFlight flight = FlightManager.me.m_axUserFlight[index];

                    for (int taskIndex = 0; taskIndex < flight.m_axTask.Count; taskIndex++)
                    {
                        TFlightTask task = flight.m_axTask[taskIndex];
                        // A task counts if active, working or with an active sub-task, unless it
                        // is canceled or completed.
                        if (task.m_bActive || task.m_bWorking || task.m_iActiveTask > 0)
                        {
                            if (!task.m_bCanceled && !task.m_bCompleted)
                            {
                                taskAvailable = true;
                                change = true;
                                // The break leaves only the inner loop; the check after it stops
                                // the outer one.
                                break;
                            }
                        }
                    }

                    if (taskAvailable)
                    {
                        break;
                    }
                }
            }

            // Completion needs the gate open with at least one task listed, not just a task
            // existing.
            if (taskAvailable && formGateOpen && FormManager.me.formGate.m_axTask.Count > 0)
            {
                // Prevents the completion frame from showing the panel again just after hiding it.
                change = false;

                if (FormManager.me.formTutorial.isShown())
                {
                    FormManager.me.formTutorial.Hide();
                }

                complete = true;

                FormManager.me.formAdministration.IsActive = true;
            }
            
            if (change)
            {
                FormManager.me.formTutorial.Show(this);
            }
        }
    }

    /// <summary>
    /// Loads the data.
    /// </summary>
    /// <param name="tutorialData">Tutorial data.</param>
    override public void LoadData(TutorialData tutorialData)
    {
        base.LoadData(tutorialData);

        if (tutorialData.data != null && tutorialData.data is TasksTutorialData)
        {
            TasksTutorialData data = (TasksTutorialData)tutorialData.data;

            taskAvailable = data.taskAvailable;
        }

        if (IsActive() && TutorialManager.TutorialsActive)
        {
            // The controller type is not saved, so it is read afresh on load.
            HelpIconManager.Instance.Refresh();
            lastControllerType = HelpIconManager.ControllerType;

            FormManager.me.formTutorial.Show(this);
            FormManager.me.formAdministration.IsActive = false;
        }
    }

    /// <summary>
    /// Gets the save data.
    /// </summary>
    /// <returns>The save data.</returns>
    override public TutorialData GetSaveData()
    {
        TutorialData data = base.GetSaveData();

        data.data = new TasksTutorialData
        {
            taskAvailable = taskAvailable,
        };

        return data;
    }
}
