using UnityEngine;

/// <summary>
/// Implements a tutorial sequence covering the service management screens.
/// </summary>
public class ServiceTutorial : Tutorial
{
    /// <summary>
    /// Starts the tutorial.
    /// </summary>
    override public void StartTutorial()
    {
        if (IsActive() || Complete())
        {
            return;
        }

        // Only after the player has upgraded to level 3.
        if (MainGame.me.Game.Level < 3)
        {
            return;
        }

        started = true;
        complete = false;

        FormManager.me.formTutorial.Show(this);
    }

    /// <summary>
    /// Returns whether a hint should be displayed.
    /// </summary>
    /// <returns><c>true</c> if the hint should be displayed; otherwise, <c>false</c>.</returns>
    override public bool ShowHint()
    {
        // The hint is withheld while any other tutorial runs and once the Service group is already
        // selected.
        if (!IsActive() && !Complete() && !TutorialManager.IsAnyTutorialActive() && MainGame.me.Game.Level >= 3 && FormManager.me.formAdministration.SelectedGroup != EAdminGroup.Service)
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
        formTutorialHint.UpdateText(LocalizationManager.L("tutorial_service_title"), LocalizationManager.L("tutorial_service_hint"));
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
        return LocalizationManager.L("tutorial_service_title");
    }

    /// <summary>
    /// Gets the form description.
    /// </summary>
    /// <returns>The form description.</returns>
    override public string GetFormDescription()
    {
        return LocalizationManager.L("tutorial_service_description");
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

            complete = true;
        }

        // Leaving the Service group ends the tutorial immediately; the panel is only an
        // introduction to that screen.
        if (IsActive() && FormManager.me.formAdministration.SelectedGroup != EAdminGroup.Service)
        {
            complete = true;

            if (FormManager.me.formTutorial.isShowing(this))
            {
                FormManager.me.formTutorial.Hide();
            }
        }
        
        // The panel and the vehicle properties form are kept mutually exclusive: the panel hides
        // while the properties form is open and returns when it closes.
        if (IsActive() && FormManager.me.formTutorial.isShown() == FormManager.me.formVehicleProperties.isShown())
        {
            if (FormManager.me.formVehicleProperties.isShown())
            {
                FormManager.me.formTutorial.Hide();
            }
            else if (!FormManager.me.formTutorial.isShown())
            {
                FormManager.me.formTutorial.Show(this);
            }
        }
    }
}
