using Rewired;
using UnityEngine;

/// <summary>
/// Implements a tutorial sequence covering key areas of the headquarters.
/// </summary>
public class HQTutorial : Tutorial
{
    /// <summary>
    /// Whether the player has been shown the vehicle list.
    /// </summary>
    private bool vehicleListViewed = false;

    /// <summary>
    /// Whether the vehicle list is currently being viewed.
    /// </summary>
    private bool viewingVehicleList = false;

    /// <summary>
    /// Whether the personnel list is currently being viewed.
    /// </summary>
    private bool viewingPersonnelList = false;

    /// <summary>
    /// Whether the personnel properties are currently being viewed.
    /// </summary>
    private bool viewingPersonnelProperties = false;

    /// <summary>
    /// Called when the vehicle list is first shown.
    /// </summary>
    public void ViewVehicleList()
    {
        // Calls made outside an active run are ignored, so opening the vehicle list before or
        // after the tutorial never sets progress.
        if (!IsActive())
        {
            return;
        }

        vehicleListViewed = true;
        viewingVehicleList = true;
        // Only one list can be open at a time, so viewing vehicles clears the personnel flag that
        // picks the form text and position.
        viewingPersonnelList = false;

        // Progress is still recorded when tutorials are switched off, but the panel is only
        // re-shown while they are on.
        if (TutorialManager.TutorialsActive)
        {
            FormManager.me.formTutorial.Show(this);
        }
    }

    /// <summary>
    /// Whether the player has been shown the personnel list.
    /// </summary>
    private bool personnelListViewed = false;

    /// <summary>
    /// Called when the personnel list is first shown.
    /// </summary>
    public void ViewPersonnelList()
    {
        if (!IsActive())
        {
            return;
        }

        personnelListViewed = true;
        viewingVehicleList = false;
        viewingPersonnelList = true;
        // Properties start hidden for a freshly opened list; Update sets the flag again once the
        // properties form is detected.
        viewingPersonnelProperties = false;

        if (TutorialManager.TutorialsActive)
        {
            FormManager.me.formTutorial.Show(this);
        }
    }

    /// <summary>
    /// Called to check whether controls should be allowed.
    /// </summary>
    /// <returns><c>true</c> if controls are allowed; otherwise, <c>false</c>.</returns>
    public bool ControlsEnabled()
    {
        // While the tutorial runs, other controls stay locked until it completes.
        return !IsActive();
    }

    /// <summary>
    /// Called to check whether the close list control is allowed.
    /// </summary>
    /// <returns><c>true</c> if the close list control is allowed; otherwise, <c>false</c>.</returns>
    public bool CloseListControlEnabled()
    {
        // The personnel list cannot be closed until a hire has been attempted, so the last step
        // cannot be skipped; the vehicle list and any inactive state are never locked.
        return !IsActive() || !viewingPersonnelList || personnelHired;
    }

    /// <summary>
    /// Whether the player has tried to hire personnel.
    /// </summary>
    private bool personnelHired = false;

    /// <summary>
    /// Called when the player tries to hire personnel.
    /// </summary>
    public void HirePersonnel()
    {
        if (IsActive() && !personnelHired)
        {
            // The flag is set only once, so later hire attempts do not re-show the panel.
            personnelHired = true;

            // The panel is refreshed only if it is already visible, so a hire made while it is
            // hidden does not pop it back up.
            if (FormManager.me.formTutorial.isShown())
            {
                FormManager.me.formTutorial.Show(this);
            }
        }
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

        // Must be during the first day, after the ControlsTutorial has completed.
        if (MainGame.me.Game.day != 0 || !TutorialManager.TutorialComplete<ControlsTutorial>())
        {
            return;
        }

        started = true;
        complete = false;

        // Pause game
        MainGame.me.Game.SetGameSpeed(EGameSpeed.Pause);

        // Disable administration buttons
        FormManager.me.formAdministration.IsActive = false;

        FormManager.me.formTutorial.Show(this);
    }

    /// <summary>
    /// Returns whether a hint should be displayed.
    /// </summary>
    /// <returns><c>true</c> if the hint should be displayed; otherwise, <c>false</c>.</returns>
    override public bool ShowHint()
    {
        if (!IsActive() && !Complete() && MainGame.me.Game.day == 0 && TutorialManager.TutorialComplete<ControlsTutorial>())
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
        formTutorialHint.UpdateText(LocalizationManager.L("tutorial_hq_title"), LocalizationManager.L("tutorial_hq_hint"));
    }

    /// <summary>
    /// Gets the form's arrow position.
    /// </summary>
    /// <returns>The arrow position.</returns>
    override public ETutorialArrowPosition GetArrowPosition()
    {
        // The arrow flips to the right only while the properties panel is open over the personnel
        // list.
        if (viewingPersonnelList && viewingPersonnelProperties)
        {
            return ETutorialArrowPosition.Right;
        }

        return ETutorialArrowPosition.Left;
    }

    /// <summary>
    /// Gets the form position.
    /// </summary>
    /// <returns>The form position.</returns>
    override public ETutorialPosition GetFormPosition()
    {
        if (viewingVehicleList)
        {
            return ETutorialPosition.Right;
        }

        if (viewingPersonnelList)
        {
            if (viewingPersonnelProperties)
            {
                return ETutorialPosition.CenterRight;
            }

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
        return LocalizationManager.L("tutorial_hq_title");
    }

    /// <summary>
    /// Gets the form description.
    /// </summary>
    /// <returns>The form description.</returns>
    override public string GetFormDescription()
    {
        if (viewingVehicleList)
        {
            return LocalizationManager.L("tutorial_hq_description_vehicle");
        }

        if (viewingPersonnelList)
        {
            if (viewingPersonnelProperties)
            {
                if (personnelHired)
                {
                    return LocalizationManager.L("tutorial_hq_description_personnel_properties_hired");
                }

                return LocalizationManager.L("tutorial_hq_description_personnel_properties");
            }

            if (personnelHired)
            {
                return LocalizationManager.L("tutorial_hq_description_personnel_hired");
            }

            return LocalizationManager.L("tutorial_hq_description_personnel");
        }

        return LocalizationManager.L("tutorial_hq_description");
    }

    /// <summary>
    /// Called per-frame.
    /// </summary>
    override protected void Update()
    {
        // Switching tutorials off mid-run marks this one complete, not paused, so it will not
        // offer itself again.
        if (!TutorialManager.TutorialsActive && IsActive())
        {
            if (FormManager.me.formTutorial.isShown())
            {
                FormManager.me.formTutorial.Hide();
            }

            complete = true;

            FormManager.me.formAdministration.IsActive = true;
        }

        // Completion needs all three steps and the list to be closed, so the player finishes
        // reading the last text before the panel goes.
        if (IsActive() && vehicleListViewed && personnelListViewed && personnelHired && !FormManager.me.formList.isShown())
        {
            if (FormManager.me.formTutorial.isShown())
            {
                FormManager.me.formTutorial.Hide();
            }

            complete = true;

            FormManager.me.formAdministration.IsActive = true;
        }

        // Closing either list returns the panel to its opening text and position; progress flags
        // are kept.
        if (IsActive() && (viewingVehicleList || viewingPersonnelList) && !FormManager.me.formList.isShown())
        {
            viewingVehicleList = false;
            viewingPersonnelList = false;
            FormManager.me.formTutorial.Show(this);
        }

        // Tracks the properties form by polling, since no callback reports it opening or closing.
        if (IsActive() && viewingPersonnelList && FormManager.me.formPersonnelProperties.isShown() != viewingPersonnelProperties)
        {
            viewingPersonnelProperties = FormManager.me.formPersonnelProperties.isShown();
            FormManager.me.formTutorial.Show(this);
        }
    }

    /// <summary>
    /// Loads the data.
    /// </summary>
    /// <param name="tutorialData">Tutorial data.</param>
    override public void LoadData(TutorialData tutorialData)
    {
        base.LoadData(tutorialData);

        // Older or foreign save payloads are ignored and leave the step flags at their defaults.
        if (tutorialData.data != null && tutorialData.data is HQTutorialData)
        {
            HQTutorialData data = (HQTutorialData)tutorialData.data;

            vehicleListViewed = data.vehicleListViewed;
            personnelListViewed = data.personnelListViewed;
            personnelHired = data.personnelHired;
        }

        // The base load may restore an active run; the pause-era state is reapplied because the
        // form and the locked admin buttons are not saved.
        if (IsActive() && TutorialManager.TutorialsActive)
        {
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

        data.data = new HQTutorialData
        {
            vehicleListViewed = vehicleListViewed,
            personnelListViewed = personnelListViewed,
            personnelHired = personnelHired,
        };

        return data;
    }
}
