/*
 * Runs a two-stage tutorial: first a centered, input-blocking popup with one button, then a
 * right-side, buttonless, non-blocking panel. Pressing OK waits one frame, calls onShowFlightList
 * and clears firstStage, so every form getter then returns its second-stage value. The second
 * stage completes in Update as soon as formFlightsSetup is not shown, and one frame later
 * ControlsTutorial is started. firstStage is saved and restored so a reload resumes the right
 * stage.
 */
using System;

public class GameGoalsTutorial : Tutorial
{
    /// <summary>
    /// Selects the stage for every form getter and for OnFormOkButton. Only OnFormOkButton clears
    /// it during play.
    /// </summary>
    private bool firstStage = true;

    /// <summary>
    /// Optional callback raised when leaving the first stage. It is also raised when tutorials are
    /// switched off during stage one and when a stage-two save is loaded.
    /// </summary>
    public Action onShowFlightList;

    public void ForceCompletion()
    {
        // Hides the form only if it is showing this tutorial, so another tutorial's form is left
        // alone.
        if (IsActive() && FormManager.me.formTutorial.isShowing(this))
        {
            FormManager.me.formTutorial.Hide();
        }
        complete = true;
    }

    public override void StartTutorial()
    {
        if (IsActive())
        {
            return;
        }

        started = true;
        firstStage = true;
        complete = false;

        FormManager.me.formTutorial.Show(this);
    }

    public override int GetFormButtonCount()
    {
        if (firstStage)
        {
            return 1;
        }
        return 0;
    }

    public override ETutorialPosition GetFormPosition()
    {
        if (firstStage)
        {
            return ETutorialPosition.ScreenCenter;
        }
        return ETutorialPosition.Right;
    }

    public override bool GetFormBlockInput()
    {
        if (firstStage)
        {
            return true;
        }
        return false;
    }

    public override string GetFormTitle()
    {
        if (firstStage)
        {
            return LocalizationManager.L("tutorial_gamegoals_title");
        }
        return LocalizationManager.L("tutorial_gamegoals_title2");
    }

    public override string GetFormDescription()
    {
        if (firstStage)
        {
            return LocalizationManager.L("tutorial_gamegoals_description");
        }
        return LocalizationManager.L("tutorial_gamegoals_description2");
    }

    public override void OnFormOkButton()
    {
        if (firstStage)
        {
            // The work is deferred by one frame through DelayUpdateFrame. If tutorials were
            // switched off in the meantime, the tutorial completes instead of entering stage two.
            MainGame.me.DelayUpdateFrame(() => 
            {
                if (onShowFlightList != null)
                {
                    onShowFlightList();
                }

                firstStage = false;

                if (TutorialManager.TutorialsActive)
                {
                    FormManager.me.formTutorial.Show(this);
                }
                else
                {
                    complete = true;
                }
            }, 1);
        }
	}

    protected override void Update()
    {
        if (!TutorialManager.TutorialsActive && IsActive())
        {
            if (FormManager.me.formTutorial.isShown())
            {
                FormManager.me.formTutorial.Hide();
            }

            // Still being in stage one means onShowFlightList was never raised, so it is raised
            // here before completing.
            if (firstStage && onShowFlightList != null)
            {
                onShowFlightList();
            }
            complete = true;
        }

        // Closing the flights setup form ends stage two. If that form is not shown when stage two
        // begins, this fires on the first Update after the stage changes.
        if (IsActive() && !firstStage && !FormManager.me.formFlightsSetup.isShown())
        {
            FormManager.me.formTutorial.Hide();
            complete = true;
            MainGame.me.DelayUpdateFrame(() =>
                {
                    TutorialManager.StartTutorial<ControlsTutorial>();
                }, 1);
        }
    }

    public override void LoadData(TutorialData tutorialData)
    {
        base.LoadData(tutorialData);

        if (tutorialData.data != null && tutorialData.data is GameGoalsTutorialData)
        {
            firstStage = ((GameGoalsTutorialData)tutorialData.data).firstStage;
        }

        if (IsActive() && TutorialManager.TutorialsActive)
        {
            FormManager.me.formTutorial.Show(this);
            // A save taken in stage two raises onShowFlightList again, as OnFormOkButton did
            // before the save.
            if (!firstStage && onShowFlightList != null)
            {
                onShowFlightList();
            }
        }
    }

    public override TutorialData GetSaveData()
    {
        TutorialData retval = base.GetSaveData();
        retval.data = new GameGoalsTutorialData()
        {
            firstStage = firstStage
        };
        return retval;
    }
}
