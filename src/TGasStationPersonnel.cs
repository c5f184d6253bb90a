/*
 * Fills one staff slot card of a gas station panel and picks up to two action buttons for it.
 * Initialize must run first: it looks up every widget by name under the card's transform and sets
 * up the two action buttons with their matching action strings. Update then picks one of three
 * card states from the slot index, the station's upgrade level and the assigned person's vehicle
 * task. It passes the chosen action names to AddAction, which binds them to buttons in order and
 * leaves the unused buttons to be hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class TGasStationPersonnel
{
    Image m_xPersonnelBackground;
    Image m_xPersonnelTitleImage;
    TextMeshProUGUI m_xPersonnelTextName;
    TextMeshProUGUI m_xPersonnelTextFunction;
    TextMeshProUGUI m_xPersonnelLabel1;
    TextMeshProUGUI m_xPersonnelLabel2;
    TextMeshProUGUI m_xPersonnelText1;
    TextMeshProUGUI m_xPersonnelText2;
    Slider m_xPersonnelSliderProgress;
    TextMeshProUGUI m_xPersonnelTextProgress;
    /// <summary>
    /// Next free button slot while Update binds actions; it is reset to 0 at each Update and ends
    /// as the number of buttons shown, 0 to 2.
    /// </summary>
    public int m_iAction = 0;
    public Button[] m_axButtonAction;
    /// <summary>
    /// Action name bound to the button at the same index; a button left unused keeps the name from
    /// an earlier Update.
    /// </summary>
    public string[] m_asButtonAction;
    public void Initialize( Transform xTransform )
    {
        m_xPersonnelBackground = xTransform.FindDeepChild<Image>( "imgPersonnelBackground" );
        m_xPersonnelTitleImage = xTransform.FindDeepChild<Image>( "imgPersonnelTitleImage" );
        m_xPersonnelTextName = xTransform.FindDeepChild<TextMeshProUGUI>( "textPersonnelName" );
        m_xPersonnelTextFunction = xTransform.FindDeepChild<TextMeshProUGUI>( "textPersonnelFunction" );
        m_xPersonnelLabel1 = xTransform.FindDeepChild<TextMeshProUGUI>( "labelPersonnel1" );
        m_xPersonnelLabel2 = xTransform.FindDeepChild<TextMeshProUGUI>( "labelPersonnel1" );
        m_xPersonnelText1 = xTransform.FindDeepChild<TextMeshProUGUI>( "textPersonnel1" );
        m_xPersonnelText2 = xTransform.FindDeepChild<TextMeshProUGUI>( "textPersonnel2" );
        m_xPersonnelSliderProgress = xTransform.FindDeepChild<Slider>( "sliderProgress" );
        m_xPersonnelTextProgress = xTransform.FindDeepChild<TextMeshProUGUI>( "textProgress" );

        // Both arrays have two entries, matching the two AddAction calls in Update, and m_iAction
        // indexes both.
        m_axButtonAction = new Button[2];
        m_asButtonAction = new string[2] { string.Empty, string.Empty };
        m_axButtonAction[0] = xTransform.FindDeepChild<Button>( "btnAction1" );
        m_axButtonAction[1] = xTransform.FindDeepChild<Button>( "btnAction2" );
    }

    void AddAction( string sAction, ref List<Button> buttonsToHide )
    {
        // An empty name takes no button, so a lone second action moves onto the first button.
        if( sAction == string.Empty ) { return; }
        m_asButtonAction[m_iAction] = sAction;
        // Taking the button off the hide list keeps Update's final pass from switching it off
        // again.
        buttonsToHide.Remove( m_axButtonAction[m_iAction] );
        m_axButtonAction[m_iAction].gameObject.SetActive( true );
        ToolTip tip = m_axButtonAction[m_iAction].GetComponent<ToolTip>();        
        if( tip != null )
        {
            tip.Text = sAction;
        }
        // Release, StartRefuel and Cancel get their own icons; any other action, such as Assign or
        // AssignPlayer, shows the hire icon.
        string sIcon = "personnel_hire";
        switch( sAction )
        {
            case "Release": sIcon = "personnel_fire"; break;
            case "StartRefuel": sIcon = "personnel_servicing"; break;
            case "Cancel": sIcon = "vehicle_cancel_task"; break;
        }
        eGfx.LoadImage( m_axButtonAction[m_iAction].transform.FindDeepChild<Image>( "btnImage" ), "menu/icons/" + sIcon );
        m_iAction++;
    }

    /// <summary>
    /// iIndex is the slot's place on the station; xPersonnel is null for an empty slot.
    /// </summary>
    public void Update( int iIndex, TPersonnel xPersonnel, TGasStation xGasStation )
    {
        m_xPersonnelTextName.text = string.Empty;
        m_xPersonnelTextFunction.text = string.Empty;

        string sAction = string.Empty;
        string sAction2 = string.Empty;

        // A slot at or past m_iUpgradeWorker is locked, except slot 0 while m_xWorker0 is set.
        // E.g. with m_iUpgradeWorker 0, slot 1 is always locked and slot 0 only while m_xWorker0
        // is null.
        if( iIndex >= xGasStation.m_iUpgradeWorker && ( ( iIndex == 0 && xGasStation.m_xWorker0 == null ) || iIndex != 0 ) )
        {
            m_xPersonnelTitleImage.color = eGfx.Color( 3359917200 );
            m_xPersonnelBackground.color = eGfx.Color( 2745410559 ); //a3a3a3ff
            m_xPersonnelTextFunction.text = LocalizationManager.L( "Personnel upgrade required." );
            m_xPersonnelText1.gameObject.SetActive( false );
            m_xPersonnelText2.gameObject.SetActive( false );
            m_xPersonnelLabel1.gameObject.SetActive( false );
            m_xPersonnelLabel2.gameObject.SetActive( false );
            m_xPersonnelSliderProgress.transform.parent.gameObject.SetActive( false );
            // Of the locked cards, only slot 0 still offers an action.
            if( iIndex == 0 )
            {
                sAction = "AssignPlayer";
            }
        }
        else if( xPersonnel == null )
        {
            m_xPersonnelTitleImage.color = eGfx.Color( 1150273680 );
            m_xPersonnelBackground.color = eGfx.Color( 2745410559 ); //a3a3a3ff
            m_xPersonnelTextFunction.text = LocalizationManager.L( "Personnel not assigned" );
            m_xPersonnelText1.gameObject.SetActive( false );
            m_xPersonnelText2.gameObject.SetActive( false );
            m_xPersonnelLabel1.gameObject.SetActive( false );
            m_xPersonnelLabel2.gameObject.SetActive( false );
            m_xPersonnelSliderProgress.transform.parent.gameObject.SetActive( false );
            sAction = "Assign";
            sAction2 = "AssignPlayer";
        }
        else
        {
            // The person's vehicle comes through their service record; with no record or no game
            // vehicle the free-person branch below runs.
            TVehicle xVehicle = xPersonnel.m_xVehicleService == null ? null : xPersonnel.m_xVehicleService.m_xGameVehicle;

            m_xPersonnelTextName.text = xPersonnel.m_sName;
            m_xPersonnelTextFunction.text = LocalizationManager.L( "EngineerLevelReadout", xPersonnel.m_xEngineer.m_iLevel.ToString(), string.Empty, string.Empty, string.Empty );
            m_xPersonnelSliderProgress.transform.parent.gameObject.SetActive( false );
            if( xVehicle != null )
            {
                string sText1 = string.Empty;
                switch( xVehicle.m_eStatus )
                {
                    case EVehicleStatus.Maintenance: sText1 = "Maintenance"; break;
                    case EVehicleStatus.Upgrade: sText1 = "Upgrade"; break;
                    // An action set in this switch stays only when the status is below
                    // Maintenance; the branch below overwrites sAction.
                    case EVehicleStatus.Refueling: sText1 = "Refueling"; sAction = "StartRefuel"; break;
                    default: sText1 = "Driver"; break;
                }

                // Relies on the EVehicleStatus order: statuses from Maintenance on show the task's
                // progress bar instead of the Idle readout.
                if( xVehicle.m_eStatus >= EVehicleStatus.Maintenance )
                {
                    m_xPersonnelText1.gameObject.SetActive( false );
                   
                    // With requirements met the task can be cancelled; otherwise the person can be
                    // released and the bar's text shows the requirements info.
                    if( xVehicle.m_xTask.m_bRequirementsValid )
                    {
                        sAction = "Cancel";
                        m_xPersonnelSliderProgress.transform.parent.gameObject.SetActive( true );
                        m_xPersonnelTextProgress.text = LocalizationManager.L( xVehicle.m_xTask.GetInfoString() );
                        // Progress is scaled by 100, e.g. 0.4 shows as 40.
                        m_xPersonnelSliderProgress.value = 100.0f * xVehicle.m_xTask.Progress();
                    }
                    else
                    {
                        sAction = "Release";
                        m_xPersonnelSliderProgress.transform.parent.gameObject.SetActive( true );
                        m_xPersonnelTextProgress.text = xVehicle.m_xTask.m_sRequirementsInfo;
                        m_xPersonnelSliderProgress.value = 100.0f * xVehicle.m_xTask.Progress();

                        m_xPersonnelTitleImage.color = eGfx.Color( 3359917200 );
                    }
                }
                else
                {
                    m_xPersonnelSliderProgress.transform.parent.gameObject.SetActive( false );
                    m_xPersonnelLabel1.gameObject.SetActive( true );
                    m_xPersonnelText1.gameObject.SetActive( true );
                    m_xPersonnelLabel1.text = LocalizationManager.L( "Idle" );
                    m_xPersonnelText1.text = LocalizationManager.L( sText1 );
                }
            }
            else
            {
                m_xPersonnelTitleImage.color = eGfx.Color( 1150273791 );
                m_xPersonnelBackground.color = eGfx.Color( 4294967295 ); //ffffffff
                // A free person can always be released, and is offered a refuel as the second
                // action only when the station returns a vehicle job.
                TVehicle xServiceVehicle = xGasStation.VehicleJobAvailable();
                sAction = "Release";
                if( xServiceVehicle != null ) sAction2 = "StartRefuel";
            }
        }

        // Every button starts on the hide list; AddAction takes off the ones it uses, and the loop
        // at the end switches off the rest.
        m_iAction = 0;
        var buttonsToHide = new List<Button>();

        for( int i = 0; i < m_axButtonAction.Length; i++ )
        {
            buttonsToHide.Add( m_axButtonAction[i] );
        }

        // Order matters: sAction gets the first free button and sAction2 the next.
        AddAction( sAction, ref buttonsToHide );
        AddAction( sAction2, ref buttonsToHide );

        for( int i = 0; i < buttonsToHide.Count; i++ )
        {
            buttonsToHide[i].gameObject.SetActive( false );
        }
    }
}
