/// <summary>
/// Shows a single-button, input-blocking popup in the screen center that pauses the game and
/// deactivates the administration form until the player presses OK. StartTutorial runs it only when
/// it is neither active nor already complete. OnFormOkButton, or Update when tutorials are switched
/// off, hides it, marks it complete and reactivates the administration form.
/// </summary>
public class FlightCompleteTutorial : Tutorial
{
    public bool ControlsEnabled()
    {
        return !IsActive();
    }

    public override void StartTutorial()
    {
        if (IsActive() || Complete())
        {
            return;
        }

        started = true;
        complete = false;

        MainGame.me.Game.SetGameSpeed(EGameSpeed.Pause);
        FormManager.me.formAdministration.IsActive = false;
        FormManager.me.formTutorial.Show(this);
    }

    public override int GetFormButtonCount()
    {
        return 1;
    }

    public override ETutorialPosition GetFormPosition()
    {
        return ETutorialPosition.ScreenCenter;
    }

    public override bool GetFormBlockInput()
    {
        return true;
    }

    public override string GetFormTitle()
    {
        return LocalizationManager.L("tutorial_flightcomplete_title");
    }

    public override string GetFormDescription()
    {
        return LocalizationManager.L("tutorial_flightcomplete_description");
    }

    public override void OnFormOkButton()
    {
        if (FormManager.me.formTutorial.isShown())
        {
            FormManager.me.formTutorial.Hide();
        }

        complete = true;
        FormManager.me.formAdministration.IsActive = true;

        // start driving if the game is not already paused for some reason
        if (!FormManager.me.formQuery.isShown() && FormManager.me.formAdministration.SelectedGroup == EAdminGroup.Driving)
        {
            MainGame.me.ActivateLastVehicle();
        }
    }

    protected override void Update()
    {
        // Switching tutorials off while active takes the same exit as OK, but does not activate
        // the last vehicle.
        if (!TutorialManager.TutorialsActive && IsActive())
        {
            if (FormManager.me.formTutorial.isShown())
            {
                FormManager.me.formTutorial.Hide();
            }
            complete = true;
            FormManager.me.formAdministration.IsActive = true;
        }
    }

    public override void LoadData(TutorialData tutorialData)
    {
        base.LoadData(tutorialData);

        // Reloading an active tutorial shows the popup again and re-locks the administration form;
        // the game speed is not changed here.
        if (IsActive() && TutorialManager.TutorialsActive)
        {
            FormManager.me.formTutorial.Show(this);
            FormManager.me.formAdministration.IsActive = false;
        }
    }
}
