/*
 * Shows a blocking, centered two-button prompt asking whether to use tutorials. Either answer sets
 * the option and the global flag, completes this tutorial and raises onWelcomeTutorialComplete.
 */
using System;
using UnityEngine;

public class WelcomeTutorial : Tutorial {

    public event Action onWelcomeTutorialComplete;

    /// <summary>
    /// Checks only IsActive, so a completed welcome can be started again.
    /// </summary>
    public override void StartTutorial() {

        if(IsActive())
            return;

        started = true;
        complete = false;

        FormManager.me.formTutorial.Show(this);

    }

    public override int GetFormButtonCount() {
        return 2;
    }

    public override ETutorialPosition GetFormPosition() {
        return ETutorialPosition.ScreenCenter;
    }

    public override bool GetFormBlockInput() {
        return true;
    }

    public override string GetFormTitle() {
        return LocalizationManager.L("tutorial_welcome_title");
    }

    public override string GetFormDescription() {
        return LocalizationManager.L("tutorial_welcome_description");
    }

    public override void OnFormYesButton() {
        MainOptionsManager.me.m_xOptions.m_bTutorials = true;
        TutorialManager.SetTutorialsActive(true);
        complete = true;
        // Starting the next tutorial and raising the event are handed to DelayUpdateFrame, so they
        // run later instead of inside this button handler.
        MainGame.me.DelayUpdateFrame(() => {
            TutorialManager.StartTutorial<GameGoalsTutorial>();
            if(onWelcomeTutorialComplete != null) {
                onWelcomeTutorialComplete();
            }
        }, 1);
    }

    /// <summary>
    /// Here the event fires right away and no follow-up tutorial starts.
    /// </summary>
    public override void OnFormNoButton() {
        MainOptionsManager.me.m_xOptions.m_bTutorials = false;
        TutorialManager.SetTutorialsActive(false);
        complete = true;
        if(onWelcomeTutorialComplete != null) {
            onWelcomeTutorialComplete();
        }
    }

    protected override void Update() {

        // Turning tutorials off elsewhere while the prompt is open counts as an answer: the form
        // hides and the event still fires.
        if(!TutorialManager.TutorialsActive && IsActive()) {
            if(FormManager.me.formTutorial.isShown()) {
                FormManager.me.formTutorial.Hide();
            }
            complete = true;
            if(onWelcomeTutorialComplete != null) {
                onWelcomeTutorialComplete();
            }
        }

    }

    public override void LoadData(TutorialData tutorialData) {

        base.LoadData(tutorialData);

        // A save taken while the prompt was open shows it again on load, as long as tutorials are
        // enabled.
        if(IsActive() && TutorialManager.TutorialsActive) {
            FormManager.me.formTutorial.Show(this);
        }

    }

}
