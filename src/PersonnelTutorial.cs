using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Implements a tutorial sequence covering the personnel management screens.
/// </summary>
public class PersonnelTutorial : Tutorial
{
    /// <summary>
    /// Steps run in declaration order; the saved value is the enum's integer, so reordering members
    /// changes the meaning of existing saves.
    /// </summary>
    private enum State
    {
        /// <summary>
        /// Player has a chance to press the HQ button to see the list of personnel.
        /// </summary>
        Start,

        /// <summary>
        /// Player is viewing the list of personnel.
        /// </summary>
        ViewList,

        /// <summary>
        /// Player is viewing the selected personnel.
        /// </summary>
        ViewPersonnel,

        /// <summary>
        /// Player has upgraded the selected personnel.
        /// </summary>
        Complete
    }

    /// <summary>
    /// Current step in the sequence.
    /// </summary>
    private State state = State.Start;

    /// <summary>
    /// Chosen personnel.
    /// </summary>
    private TPersonnel personnel = null;

    /// <summary>
    /// Personnel currently being viewed.
    /// </summary>
    private TPersonnel viewingPersonnel = null;

    /// <summary>
    /// Forces the tutorial to be disabled.
    /// </summary>
    /// <param name="personnel">Personnel.</param>
    public void ForceCompletion(TPersonnel personnel = null)
    {
        if (!IsActive())
        {
            return;
        }

        // A null argument forces completion for any personnel; a non-null one only if it is the
        // personnel this tutorial picked.
        if (personnel != null && personnel != this.personnel)
        {
            return;
        }

        if (FormManager.me.formTutorial.isShowing(this))
        {
            FormManager.me.formTutorial.Hide();
        }

        this.personnel = null;
        complete = true;
    }

    /// <summary>
    /// Called when the player views the personnel list for the first time.
    /// </summary>
    public void ViewPersonnelList()
    {
        // Only the first viewing advances the step; later calls are ignored.
        if (!IsActive() || state != State.Start)
        {
            return;
        }
        
        state = State.ViewList;

        if (FormManager.me.formTutorial.isShowing(this))
        {
            FormManager.me.formTutorial.Show(this);
        }
    }

    /// <summary>
    /// Called when the player views a personnel's details.
    /// </summary>
    /// <param name="personnel">Personnel.</param>
    public void SelectPersonnel(TPersonnel personnel)
    {
        if (!IsActive())
        {
            return;
        }

        viewingPersonnel = personnel;

        // The player character cannot be the tutorial's subject, so the step waits until another
        // personnel is selected.
        if (state == State.ViewList && personnel != PersonnelManager.me.m_xPlayer)
        {
            state = State.ViewPersonnel;
            this.personnel = personnel;

            // Take away one level.
            TPersonnelUpgrade upgrade = personnel.m_xEngineer;

            if (personnel.m_xTruckDriver.m_iLevel > upgrade.m_iLevel)
            {
                upgrade = personnel.m_xTruckDriver;
            }

            if (personnel.m_xDriver.m_iLevel > upgrade.m_iLevel)
            {
                upgrade = personnel.m_xDriver;
            }

            // A Driver skill at level 1 or below is not reduced; the tutorial ends instead, so the
            // level never drops under 1. Example: Engineer 0, TruckDriver 0, Driver 1 picks Driver
            // and forces completion.
            if (upgrade == personnel.m_xDriver && upgrade.m_iLevel <= 1)
            {
                ForceCompletion(personnel);
                return;
            }

            upgrade.m_iLevel--;
            personnel.m_iAvailableUpgrade++;

            if (FormManager.me.formTutorial.isShowing(this))
            {
                FormManager.me.formTutorial.Show(this);
            }
        }
    }

    /// <summary>
    /// Called when the player tries to upgrade the personnel.
    /// </summary>
    public void UpgradePersonnel()
    {
        if (!IsActive() || state != State.ViewPersonnel)
        {
            return;
        }

        state = State.Complete;

        if (FormManager.me.formTutorial.isShowing(this))
        {
            FormManager.me.formTutorial.Show(this);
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
        
        // Must be after the first day, when personnel is available.
        if (MainGame.me.Game.day == 0 || PersonnelManager.me.m_axPersonnel.Count < 2)
        {
            return;
        }

        started = true;
        complete = false;
        state = State.Start;

        FormManager.me.formTutorial.Show(this);
    }

    /// <summary>
    /// Returns whether a hint should be displayed.
    /// </summary>
    /// <returns><c>true</c> if the hint should be displayed; otherwise, <c>false</c>.</returns>
    override public bool ShowHint()
    {
        if (IsActive())
        {
            // The hint stays up whenever the player is off the HQ group, guiding them back to it.
            if (FormManager.me.formAdministration.SelectedGroup != EAdminGroup.HQ)
            {
                return true;
            }

            if (state != State.Start && !FormManager.me.formList.isShown())
            {
                return true;
            }
            
            if (FormManager.me.formList.isShown())
            {
                // A list with any other adapter is not the personnel list, so the hint keeps
                // pointing at it.
                if (FormManager.me.formList.m_xAdapter == null || !(FormManager.me.formList.m_xAdapter is TListAdapterPersonnelDetail))
                {
                    return true;
                }
            }

            if (state == State.ViewList && FormManager.me.formPersonnelProperties.isShown())
            {
                // Selecting nobody or the player character does not advance the step, so the hint
                // repeats.
                if (viewingPersonnel == null || viewingPersonnel == PersonnelManager.me.m_xPlayer)
                {
                    return true;
                }
            }

            if (state == State.ViewPersonnel)
            {
                if (!FormManager.me.formPersonnelProperties.isShown())
                {
                    return true;
                }

                if (viewingPersonnel == null || viewingPersonnel == PersonnelManager.me.m_xPlayer)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Updates the hint.
    /// </summary>
    /// <param name="formTutorialHint">Form tutorial hint.</param>
    override public void UpdateHint(FormTutorialTooltip formTutorialHint)
    {
        if (FormManager.me.formAdministration.SelectedGroup == EAdminGroup.HQ)
        {
            if (!FormManager.me.formList.isShown() || FormManager.me.formList.m_xAdapter == null || !(FormManager.me.formList.m_xAdapter is TListAdapterPersonnelDetail))
            {
                formTutorialHint.UpdateText(LocalizationManager.L("tutorial_personnel_title"), LocalizationManager.L("tutorial_personnel_hint_hq"));
            }
            else if (state == State.ViewList)
            {
                formTutorialHint.UpdateText(LocalizationManager.L("tutorial_personnel_title"), LocalizationManager.L("tutorial_personnel_hint_hq_list"));
            }
            else if (personnel != null && (!FormManager.me.formPersonnelProperties.isShown() || viewingPersonnel != personnel))
            {
                // The three empty strings fill the extra format arguments after the personnel
                // name.
                formTutorialHint.UpdateText(LocalizationManager.L("tutorial_personnel_title"), LocalizationManager.L("tutorial_personnel_hint_hq_personnel", personnel.m_sName, string.Empty, string.Empty, string.Empty));
            }
            else
            {
                formTutorialHint.UpdateText(LocalizationManager.L("tutorial_personnel_title"), LocalizationManager.L("tutorial_personnel_hint_hq_list"));
            }
        }
        else
        {
            formTutorialHint.UpdateText(LocalizationManager.L("tutorial_personnel_title"), LocalizationManager.L("tutorial_personnel_hint"));
        }
    }

    /// <summary>
    /// Gets the form position.
    /// </summary>
    /// <returns>The form position.</returns>
    override public ETutorialPosition GetFormPosition()
    {
        if (state == State.ViewPersonnel || state == State.Complete)
        {
            return ETutorialPosition.CenterRight;
        }

        if (state == State.ViewList)
        {
            return ETutorialPosition.Right;
        }

        return ETutorialPosition.CenterLeft;
    }

    /// <summary>
    /// Gets the form's arrow position.
    /// </summary>
    /// <returns>The arrow position.</returns>
    override public ETutorialArrowPosition GetArrowPosition()
    {
        if (state == State.ViewPersonnel || state == State.Complete)
        {
            return ETutorialArrowPosition.Right;
        }

        return ETutorialArrowPosition.Left;
    }

    /// <summary>
    /// Gets the form title.
    /// </summary>
    /// <returns>The form title.</returns>
    override public string GetFormTitle()
    {
        return LocalizationManager.L("tutorial_personnel_title");
    }

    /// <summary>
    /// Gets the form description.
    /// </summary>
    /// <returns>The form description.</returns>
    override public string GetFormDescription()
    {
        switch (state)
        {
        case State.ViewList:
            return LocalizationManager.L("tutorial_personnel_description_list");

        case State.ViewPersonnel:
            return LocalizationManager.L("tutorial_personnel_description_personnel");

        case State.Complete:
            return LocalizationManager.L("tutorial_personnel_description_complete");

        default:
            return LocalizationManager.L("tutorial_personnel_description");
        }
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

            personnel = null;
            complete = true;
        }

        if (IsActive())
        {
            bool show = false;
            
            // The panel is hidden while the flights setup form is open, in every step.
            if (FormManager.me.formAdministration.SelectedGroup == EAdminGroup.HQ && !FormManager.me.formFlightsSetup.isShown())
            {
                switch (state)
                {
                case State.ViewList:
                    show = FormManager.me.formList.isShown() && FormManager.me.formList.m_xAdapter != null && FormManager.me.formList.m_xAdapter is TListAdapterPersonnelDetail && !FormManager.me.formPersonnelProperties.isShown();
                    break;

                case State.ViewPersonnel:
                case State.Complete:
                    // In the later steps the panel shows only while the chosen personnel's
                    // properties are open.
                    show = FormManager.me.formList.isShown() && FormManager.me.formList.m_xAdapter != null && FormManager.me.formList.m_xAdapter is TListAdapterPersonnelDetail && FormManager.me.formPersonnelProperties.isShown() && viewingPersonnel == personnel;
                    break;

                case State.Start:
                default:
                    show = !FormManager.me.formList.isShown();
                    break;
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

            // Once the upgrade is made, hiding the panel for any reason ends the tutorial.
            if (state == State.Complete && !show)
            {
                personnel = null;
                complete = true;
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

        if (tutorialData.data != null && tutorialData.data is PersonnelTutorialData)
        {
            PersonnelTutorialData data = (PersonnelTutorialData)tutorialData.data;

            // Out-of-range saved values are ignored, leaving the step at Start.
            if (data.state >= 0 && data.state < Enum.GetValues(typeof(State)).Length)
            {
                state = (State)data.state;
            }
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

        if (tutorialData.data != null && tutorialData.data is PersonnelTutorialData)
        {
            PersonnelTutorialData data = (PersonnelTutorialData)tutorialData.data;
            // The personnel is resolved here, after loading, because the referenced object may not
            // exist yet while LoadData runs; an unknown guid leaves it null.
            personnel = gameState.GetItemForGuid(data.personnelGuid, (TPersonnel)null);
        }
    }

    /// <summary>
    /// Gets the save data.
    /// </summary>
    /// <returns>The save data.</returns>
    override public TutorialData GetSaveData()
    {
        TutorialData data = base.GetSaveData();

        data.data = new PersonnelTutorialData
        {
            state = (int)state,
            personnelGuid = personnel != null ? personnel.m_xLinkId.m_sId : null
        };

        return data;
    }
}
