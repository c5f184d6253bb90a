/*
 * Runs a pause-and-teach tutorial on day 0, after GameGoalsTutorial is complete, that waits for
 * the player to use both the time speed control and the group switch. The game calls
 * SetTimeSpeedUsed and SetGroupSwitchUsed as those controls are used. Each call re-shows the
 * tutorial form so GetFormDescription can switch to the text for the remaining step, and Update
 * completes the tutorial once both flags are set. While it is active, the gas station button is
 * disabled and the form text follows the detected controller type. GetSaveData writes both flags
 * and LoadData restores them.
 */
using Ralleno.UI;
using Ralleno.UI.HelpResources;
using UnityEngine.UI;

public class ControlsTutorial : Tutorial
{
    /// <summary>
    /// Set by SetTimeSpeedUsed. Together with groupSwitchUsed it picks the description stage, and
    /// once both are true Update ends the tutorial.
    /// </summary>
    private bool timeSpeedUsed = false;
    private bool groupSwitchUsed = false;

    /// <summary>
    /// The controller type the current form text was built for. Update compares it with
    /// HelpIconManager.ControllerType to know when to re-show the form.
    /// </summary>
    private Type lastControllerType;

    public void SetTimeSpeedUsed()
    {
        timeSpeedUsed = true;
        // Re-shows the form only while the other step is still pending, so the text switches to
        // the time-done variant. If both are done, Update hides the form and completes instead.
        if (TutorialManager.TutorialsActive && IsActive() && !groupSwitchUsed)
        {
            FormManager.me.formTutorial.Show(this);
        }
    }

    public void SetGroupSwitchUsed()
    {
        groupSwitchUsed = true;
        if (TutorialManager.TutorialsActive && IsActive() && !timeSpeedUsed)
        {
            FormManager.me.formTutorial.Show(this);
        }
    }

    /// <summary>
    /// Returns the inverse of IsActive(), so controls read as disabled for as long as the tutorial
    /// is active.
    /// </summary>
    public bool ControlsEnabled()
    {
        return !IsActive();
    }

    public override void StartTutorial()
    {
        if (IsActive())
        {
            return;
        }

        // Starts only on day 0 and only after GameGoalsTutorial has completed; GameGoalsTutorial
        // schedules this start when it finishes.
        if (MainGame.me.Game.day != 0 || !TutorialManager.TutorialComplete<GameGoalsTutorial>())
        {
            return;
        }

        started = true;
        // Both flags are reset so a restart asks for both controls again.
        timeSpeedUsed = false;
        groupSwitchUsed = false;
        complete = false;

        // Refreshing first makes ControllerType current before it is cached for the first
        // description.
        HelpIconManager.Instance.Refresh();
        lastControllerType = HelpIconManager.ControllerType;

        // The game is paused and the gas station button locked until Update completes the tutorial
        // and re-enables the button.
        MainGame.me.Game.SetGameSpeed(EGameSpeed.Pause);
        FormManager.me.formAdministration.m_xBtnGasStation.interactable = false;
        FormManager.me.formTutorial.Show(this);
    }

    public override ETutorialArrowPosition GetArrowPosition()
    {
        return ETutorialArrowPosition.Hidden;
    }

    public override string GetFormTitle()
    {
        return LocalizationManager.L("tutorial_controls_title");
    }

    public override string GetFormDescription()
    {
        // There are three stages: only time speed done, only group switch done, or neither. The
        // last branch is also reached when both are done, which Update resolves by completing.
        // Within each stage, XboxOne, PS4 and GenericJoystick get their own keys and any other
        // type gets the plain key. For example, time speed used on PS4 gives
        // tutorial_controls_description_timedone_ps4.
        if (timeSpeedUsed && !groupSwitchUsed)
        {
            if (lastControllerType == Type.XboxOne)
            {
                return LocalizationManager.L("tutorial_controls_description_timedone_xboxone");
            }
            if (lastControllerType == Type.PS4)
            {
                return LocalizationManager.L("tutorial_controls_description_timedone_ps4");
            }
            if (lastControllerType == Type.GenericJoystick)
            {
                return LocalizationManager.L("tutorial_controls_description_timedone_joystick");
            }
            return LocalizationManager.L("tutorial_controls_description_timedone");
        }
        else if (groupSwitchUsed && !timeSpeedUsed)
        {
            if (lastControllerType == Type.XboxOne)
            {
                return LocalizationManager.L("tutorial_controls_description_groupdone_xboxone");
            }
            if (lastControllerType == Type.PS4)
            {
                return LocalizationManager.L("tutorial_controls_description_groupdone_ps4");
            }
            if (lastControllerType == Type.GenericJoystick)
            {
                return LocalizationManager.L("tutorial_controls_description_groupdone_joystick");
            }
            return LocalizationManager.L("tutorial_controls_description_groupdone");
        }
        else
        {
            if (lastControllerType == Type.XboxOne)
            {
                return LocalizationManager.L("tutorial_controls_description_xboxone");
            }
            if (lastControllerType == Type.PS4)
            {
                return LocalizationManager.L("tutorial_controls_description_ps4");
            }
            if (lastControllerType == Type.GenericJoystick)
            {
                return LocalizationManager.L("tutorial_controls_description_joystick");
            }
            return LocalizationManager.L("tutorial_controls_description");
        }
    }

    protected override void Update()
    {
        // If tutorials are switched off mid-tutorial, it finishes at once and restores the gas
        // station button, the same exit as the both-steps-done path below.
        if (!TutorialManager.TutorialsActive && IsActive())
        {
            if (FormManager.me.formTutorial.isShown())
            {
                FormManager.me.formTutorial.Hide();
            }
            complete = true;
            FormManager.me.formAdministration.m_xBtnGasStation.interactable = true;
        }

        if (IsActive())
        {
            HelpIconManager.Instance.Refresh();
            // Re-showing on a controller change rebuilds the form text for the new input device.
            if (lastControllerType != HelpIconManager.ControllerType)
            {
                lastControllerType = HelpIconManager.ControllerType;
                FormManager.me.formTutorial.Show(this);
            }
        }

        if (IsActive() && timeSpeedUsed && groupSwitchUsed)
        {
            if (FormManager.me.formTutorial.isShown())
            {
                FormManager.me.formTutorial.Hide();
            }
            complete = true;
            FormManager.me.formAdministration.m_xBtnGasStation.interactable = true;
        }
    }

    public override void LoadData(TutorialData tutorialData)
    {
        base.LoadData(tutorialData);

        // Flags are restored only when the saved payload is ControlsTutorialData; otherwise they
        // keep their current values.
        if (tutorialData.data != null && tutorialData.data is ControlsTutorialData)
        {
            ControlsTutorialData controlsData = (ControlsTutorialData)tutorialData.data;
            timeSpeedUsed = controlsData.timeSpeedUsed;
            groupSwitchUsed = controlsData.groupSwitchUsed;
        }

        // The controller type is captured before Show so the restored form text matches the
        // current device.
        if (IsActive() && TutorialManager.TutorialsActive)
        {
            HelpIconManager.Instance.Refresh();
            lastControllerType = HelpIconManager.ControllerType;
            FormManager.me.formTutorial.Show(this);
        }
    }

    public override TutorialData GetSaveData()
    {
        TutorialData retval = base.GetSaveData();
        retval.data = new ControlsTutorialData()
        {
            timeSpeedUsed = this.timeSpeedUsed,
            groupSwitchUsed = this.groupSwitchUsed
        };
        return retval;
    }
}
