/*
 * Guides the player through the vehicle screens as a small state machine. ViewVehicleList moves
 * Start to ViewList, and ViewVehicleProperties moves ViewList straight to Complete. Each frame,
 * Update uses the admin group and the open forms to decide whether the tutorial form should show.
 * Once the state is Complete and the form is no longer wanted, it marks the tutorial complete.
 * ShowHint and UpdateHint point the player back when they leave the expected screens, and the
 * state is saved as an int.
 */
using UnityEngine;

public class VehicleTutorial : Tutorial {

    /// <summary>
    /// GetSaveData stores these by ordinal, so reordering the members changes what loaded saves
    /// mean.
    /// </summary>
    private enum State {
        Start,
        ViewList,
        ViewVehicle,
        Complete
    }

    private State state;

    /// <summary>
    /// Acts only while active and in Start. The form is shown again only if it already displays
    /// this tutorial; otherwise Update decides when it appears.
    /// </summary>
    public void ViewVehicleList() {
        if(IsActive() && state == State.Start) {
            state = State.ViewList;
            if(FormManager.me.formTutorial.isShowing(this)) {
                FormManager.me.formTutorial.Show(this);
            }
        }
    }

    /// <summary>
    /// Skips ViewVehicle and goes directly from ViewList to Complete.
    /// </summary>
    public void ViewVehicleProperties() {
        if(IsActive() && state == State.ViewList) {
            state = State.Complete;
            if(FormManager.me.formTutorial.isShowing(this)) {
                FormManager.me.formTutorial.Show(this);
            }
        }
    }

    public override void StartTutorial() {

        if(IsActive() || Complete())
            return;

        // Starts only from day 2, with at least one vehicle and the personnel tutorial not
        // running. Otherwise nothing changes and a later call can try again.
        if(MainGame.me.Game.day < 2 || VehicleManager.me.m_axVehicle.Count == 0 || TutorialManager.IsTutorialActive<PersonnelTutorial>()) {
            return;
        }

        started = true;
        complete = false;

        state = State.Start;

        FormManager.me.formTutorial.Show(this);

    }

    public override bool ShowHint() {
        // Returns true when the player is off track: outside the HQ group, past Start with the
        // list closed, or with the list showing something other than vehicle details.
        if(IsActive()) {
            if(FormManager.me.formAdministration.SelectedGroup != EAdminGroup.HQ) {
                return true;
            }
            if(state != State.Start && !FormManager.me.formList.isShown()) {
                return true;
            }
            if(FormManager.me.formList.isShown()) {
                if(FormManager.me.formList.m_xAdapter == null || !(FormManager.me.formList.m_xAdapter is TListAdapterVehicleDetail)) {
                    return true;
                }
            }
        }
        return false;
    }

    public override void UpdateHint(FormTutorialTooltip formTutorialHint) {
        // Picks the hint text by how close the player is to the vehicle detail list: another
        // group, HQ without the list, or HQ with it.
        if(FormManager.me.formAdministration.SelectedGroup == EAdminGroup.HQ) {
            if(FormManager.me.formList.isShown() && FormManager.me.formList.m_xAdapter != null && FormManager.me.formList.m_xAdapter is TListAdapterVehicleDetail) {
                formTutorialHint.UpdateText(LocalizationManager.L("tutorial_vehicle_title"), LocalizationManager.L("tutorial_vehicle_hint_hq_list"));
            } else {
                formTutorialHint.UpdateText(LocalizationManager.L("tutorial_vehicle_title"), LocalizationManager.L("tutorial_vehicle_hint_hq"));
            }
        } else {
            formTutorialHint.UpdateText(LocalizationManager.L("tutorial_vehicle_title"), LocalizationManager.L("tutorial_vehicle_hint"));
        }
    }

    public override ETutorialPosition GetFormPosition() {
        if(state == State.ViewVehicle || state == State.Complete) {
            return ETutorialPosition.CenterRight;
        }
        if(state == State.ViewList) {
            return ETutorialPosition.Right;
        }
        return ETutorialPosition.CenterLeft;
    }

    public override ETutorialArrowPosition GetArrowPosition() {
        if(state == State.ViewVehicle || state == State.Complete) {
            return ETutorialArrowPosition.Right;
        }
        return ETutorialArrowPosition.Left;
    }

    public override string GetFormTitle() {
        return LocalizationManager.L("tutorial_vehicle_title");
    }

    public override string GetFormDescription() {
        switch(state) { 
            case State.ViewList:
                return LocalizationManager.L("tutorial_vehicle_description_list");
            case State.ViewVehicle:
            case State.Complete:
                return LocalizationManager.L("tutorial_vehicle_description_vehicle");
            default:
                return LocalizationManager.L("tutorial_vehicle_description");
        }
    }

    protected override void Update() {

        // Switching tutorials off globally ends this tutorial by marking it complete.
        if(!TutorialManager.TutorialsActive && IsActive()) {
            if(FormManager.me.formTutorial.isShown()) {
                FormManager.me.formTutorial.Hide();
            }
            complete = true;
        }

        if(IsActive()) {

            bool show = false;

            // While the flights setup form is open or another group is selected, show stays false
            // and the form is hidden.
            if(FormManager.me.formAdministration.SelectedGroup == EAdminGroup.HQ && !FormManager.me.formFlightsSetup.isShown()) {
                switch(state) {
                    case State.ViewList:
                        // ViewList wants the vehicle list open without the properties form. The
                        // later states want both open, and Start wants the list closed.
                        show = FormManager.me.formList.isShown() && FormManager.me.formList.m_xAdapter != null && FormManager.me.formList.m_xAdapter is TListAdapterVehicleDetail && !FormManager.me.formVehicleProperties.isShown();
                        break;
                    case State.ViewVehicle:
                    case State.Complete:
                        show = FormManager.me.formList.isShown() && FormManager.me.formList.m_xAdapter != null && FormManager.me.formList.m_xAdapter is TListAdapterVehicleDetail && FormManager.me.formVehicleProperties.isShown();
                        break;
                    default:
                        show = !FormManager.me.formList.isShown();
                        break;
                }
            }

            // Show or Hide is called only when the wanted visibility changes, not on every frame.
            if(show != FormManager.me.formTutorial.isShowing(this)) {
                if(show) {
                    FormManager.me.formTutorial.Show(this);
                } else {
                    FormManager.me.formTutorial.Hide();
                }
            }

            // Completion happens only once the tutorial form would be hidden, for example after
            // the properties form closes.
            if(state == State.Complete && !show) {
                complete = true;
            }

        }

    }

    public override void LoadData(TutorialData tutorialData) {

        base.LoadData(tutorialData);

        if(tutorialData.data != null && tutorialData.data is VehicleTutorialData) {
            VehicleTutorialData vehicleTutorialData = (VehicleTutorialData)tutorialData.data;
            // A saved value outside the enum's range leaves the state unchanged.
            if(vehicleTutorialData.state >= 0 && vehicleTutorialData.state < System.Enum.GetValues(typeof(State)).Length) {
                state = (State)vehicleTutorialData.state;
            }
        }

    }

    public override TutorialData GetSaveData() {

        TutorialData tutorialData = base.GetSaveData();

        tutorialData.data = new VehicleTutorialData {
            state = (int)state
        };

        return tutorialData;

    }

}
