/*
 * Shows one personnel member's panel: name, function, four label/value rows, XP and level, three
 * upgrade rows, and up to six action buttons. SetContent picks which actions appear from the
 * person's mode and work status, and records in m_aeActionButtonId which action each button slot
 * runs. OnActionClick turns a clicked slot back into that action. Directional input moves
 * selection over a grid: row 0 is the action buttons, and rows 1 to 3 are the upgrade buttons.
 * Show, Hide and Start work together so that content set before Start is rendered once the widgets
 * exist.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FormPersonnelProperties : MonoBehaviourInputFocus
{
	public Sprite	buttonImageFire;
	public Sprite	buttonImageDriver;
	public Sprite	buttonImageEngineer;
	public Sprite	buttonImageCancel;
	public Sprite	buttonImageHire;
	public Sprite	buttonImageReject;
	public Sprite	buttonImageVehicle;
	public Sprite	buttonImageVehicleLeave;

	/// <summary>
	/// Button slot indexes are not fixed to an action. The same slot can mean Hire for one person
	/// and Driver for another.
	/// </summary>
	public enum EButtonAction
	{
		Hire,
		Reject,
		Fire,
		Driver,
		Engineer,
		Cancel,
		Vehicle,
		VehicleLeave
	}


	private bool 				m_bShown;

	private bool 				m_bInitialized = false;

	private Image				m_xTitleImage;

	private TextMeshProUGUI		m_xTextName;
	private TextMeshProUGUI 	m_xTextFunction;

	private TextMeshProUGUI		m_xTextLabel1;
	private TextMeshProUGUI		m_xTextLabel2;
	private TextMeshProUGUI		m_xTextLabel3;
	private TextMeshProUGUI		m_xTextLabel4;

	private TextMeshProUGUI		m_xTextValue1;
	private TextMeshProUGUI		m_xTextValue2;
	private TextMeshProUGUI		m_xTextValue3;
	private TextMeshProUGUI		m_xTextValue4;

	private TextMeshProUGUI		m_xTextXP;
	private TextMeshProUGUI		m_xTextLevel;
	private Slider				m_xSliderXP;

	private TextMeshProUGUI		m_xTextAvailableUpgrades;

	private Button[]			m_axButtonAction;
	/// <summary>
	/// Parallel to m_axButtonAction and indexed by slot. It is only valid for the slots that the
	/// last SetContent made visible.
	/// </summary>
	private EButtonAction[]		m_aeActionButtonId;

	private TUIPersonnelUpgrade[]	m_axUpgrade;


	private TPersonnel 			m_xPersonnel;

	/// <summary>
	/// Index of the selected action button in row 0. It is kept while the selection is in the
	/// upgrade rows, so moving Up returns to the same button.
	/// </summary>
	private int 				m_iActiveAction = 0;
	/// <summary>
	/// 0 means the action button row. A value n from 1 to 3 means m_axUpgrade[n-1].
	/// </summary>
	private int					m_iActiveRow = 0;




	public override bool OnCanSetFocus()
	{
		return m_bShown;
	}

	/// <summary>
	/// Gaining focus always restarts the selection at the first action button.
	/// </summary>
	public override void OnSetFocus( bool bFocus )
	{
		if( bFocus == true )
		{
			m_iActiveRow = 0;
			m_iActiveAction = 0;

			m_axButtonAction[m_iActiveAction].Select();
			m_xActiveButton = m_axButtonAction[m_iActiveAction];
		}
		else
		{
			TInput.ReleaseSelection();
		}
	}

	public override bool OnInputAction( EInputAction eAction )
	{
		// The base class gets the first chance to handle the action. If it consumes the action,
		// the grid navigation below is skipped.
		if( base.OnInputAction( eAction ) == true )
			return true;

		if ( eAction == EInputAction.Up ) 
		{
			if( m_iActiveRow > 0 )
			{
				m_iActiveRow--;

				if( m_iActiveRow == 0 )
				{
					m_axButtonAction[m_iActiveAction].Select();
				}
				else
				{
					m_axUpgrade[m_iActiveRow-1].m_xButtonUpgrade.Select();
				}
			}

			return true;
		}

		if ( eAction == EInputAction.Down )
		{
			// Upgrade rows are only reachable while the person has upgrades to spend. Down is
			// still reported as handled.
			bool bCanUpgrade = ( m_xPersonnel.m_iAvailableUpgrade > 0 );
			
			if ( !bCanUpgrade )
				return true;

			if( m_iActiveRow < m_axUpgrade.Length )
			{
				m_iActiveRow++;
				m_axUpgrade[m_iActiveRow-1].m_xButtonUpgrade.Select();
			}
			
			return true;
		}

		if ( eAction == EInputAction.Left ) 
		{
			// Left in an upgrade row, or at the first action button, returns false, so the input
			// is not consumed here.
			if( m_iActiveRow > 0 )
				return false; 

			// Select button left
			if( m_iActiveAction > 0 )
			{
				m_axButtonAction[--m_iActiveAction].Select();
				return true;

			}

			// Prevent left input, if remaining left
			return false; 
		}
		
		if ( eAction == EInputAction.Right ) 
		{
			// When fields are selected, 
			// prevent right input on the right side
			// but, do not hand input down
			if( m_iActiveRow > 0 )
				return true;

			// Select button right
			if( m_iActiveAction < ( m_axButtonAction.Length )  
				&& m_axButtonAction[m_iActiveAction+1].gameObject.activeSelf )
			{
				m_axButtonAction[++m_iActiveAction].Select();
			}
			
			return true;
		}
		

		// Trigger button action on center button
		if ( eAction == EInputAction.Accept ) 
		{
			ButtonSelected.InvokeSelected();
			return true;
		}

		if ( eAction == EInputAction.Back )
		{
			// The panel closes, but false is returned, so Back is still reported as unhandled.
			Hide();
		}
			
		return false;
	}

	/// <summary>
	/// Runs once, from Start. The six button slots and three upgrade rows are found by child name
	/// under this panel.
	/// </summary>
	private void Initialize()
	{
		if( m_bInitialized )
			return;
		m_bInitialized = true;

		m_xTitleImage 		= transform.FindDeepChild<Image>( "TitleImage" );
		m_xTextName		= transform.FindDeepChild<TextMeshProUGUI>( "textName" );
		m_xTextFunction	= transform.FindDeepChild<TextMeshProUGUI>( "textFunction" );

		m_xTextLabel1 	= transform.FindDeepChild<TextMeshProUGUI>( "labelInfo1" );
		m_xTextLabel2 	= transform.FindDeepChild<TextMeshProUGUI>( "labelInfo2" );
		m_xTextLabel3 	= transform.FindDeepChild<TextMeshProUGUI>( "labelInfo3" );
		m_xTextLabel4 	= transform.FindDeepChild<TextMeshProUGUI>( "labelInfo4" );
	
		m_xTextValue1 	= transform.FindDeepChild<TextMeshProUGUI>( "textInfo1" );
		m_xTextValue2 	= transform.FindDeepChild<TextMeshProUGUI>( "textInfo2" );
		m_xTextValue3 	= transform.FindDeepChild<TextMeshProUGUI>( "textInfo3" );
		m_xTextValue4 	= transform.FindDeepChild<TextMeshProUGUI>( "textInfo4" );
	
		m_xTextXP 		= transform.FindDeepChild<TextMeshProUGUI>( "textXP" );
		m_xTextLevel 	= transform.FindDeepChild<TextMeshProUGUI>( "textLevel" );

		m_xTextAvailableUpgrades = transform.FindDeepChild<TextMeshProUGUI>( "textAvailableUpgrades" );


		m_xSliderXP				= transform.FindDeepChild<Slider>( "sliderXP" );


		m_aeActionButtonId 			= new EButtonAction[6];

		m_axButtonAction 			= new Button[6];
		m_axButtonAction[0]		= transform.FindDeepChild<Button>( "btnAction1" );
		m_axButtonAction[1]		= transform.FindDeepChild<Button>( "btnAction2" );
		m_axButtonAction[2]		= transform.FindDeepChild<Button>( "btnAction3" );
		m_axButtonAction[3]		= transform.FindDeepChild<Button>( "btnAction4" );
		m_axButtonAction[4]		= transform.FindDeepChild<Button>( "btnAction5" );
		m_axButtonAction[5]		= transform.FindDeepChild<Button>( "btnAction6" );

		m_axUpgrade = new TUIPersonnelUpgrade[3];
		for( int i = 0; i < m_axUpgrade.Length; i++ )
		{
			m_axUpgrade[i] = new TUIPersonnelUpgrade();
			m_axUpgrade[i].Initialize( transform.FindDeepChild( "Upgrade" + (i+1) ) );

			// The loop variable is copied into a local so that each listener captures its own
			// index rather than the loop's final value.
			int iUpgradeId =  i;	
			// The upgrade index passed on is the row position, which matches the Update order in
			// SetContent: 0 driver, 1 truck driver, 2 engineer.
			m_axUpgrade[i].m_xButtonUpgrade.onClick.AddListener( delegate { OnUpgradeClick( iUpgradeId ); } );
		}

		for( int i = 0; i < m_axButtonAction.Length; ++i )
		{
			int iActionId =  i;
			m_axButtonAction[i].onClick.AddListener( delegate { OnActionClick( iActionId ); } );
		}
	}

	public void Refresh()
	{
		if( !m_bShown )
			return;
		// Hide clears m_xPersonnel, so Refresh after Hide does nothing.
		if( m_xPersonnel == null )
			return;

		SetContent( m_xPersonnel );
	}

	public void SetContent( TPersonnel xPersonnel )
	{
		if( xPersonnel == null )
			return;

		m_xPersonnel = xPersonnel;

		m_xTextName.text 		= xPersonnel.m_sName;
		m_xTextFunction.text 	= xPersonnel.m_sFunction;

		m_xTextLabel1.text 	= string.Empty;
		m_xTextValue1.text 	= string.Empty;
		m_xTextLabel2.text 	= LocalizationManager.L( "Recommendation" );
		// Reliability below 0.5 reads "no" and below 0.75 reads "yes". Anything higher reads
		// "high". For example, 0.6 gives "yes".
		m_xTextValue2.text 	= xPersonnel.m_fReliable < 0.5f ? LocalizationManager.L( "no" ) : xPersonnel.m_fReliable < 0.75f ? LocalizationManager.L( "yes" ) : LocalizationManager.L( "high" );
		m_xTextLabel3.text 	= string.Empty;
		m_xTextValue3.text 	= string.Empty;
		m_xTextLabel4.text 	= LocalizationManager.L( "Salary" );
		m_xTextValue4.text 	= eMath.NumToCurrency( (int) xPersonnel.m_fMonthlyCost );

		m_xTextAvailableUpgrades.text = xPersonnel.m_iAvailableUpgrade.ToString();
		// Reset to white on every call, so a tint from an earlier unpaid person does not carry
		// over.
		m_xTitleImage.color = Color.white;

		// The next free button slot. Each SetAction call takes one, in the order the branches run.
		int iActionId = 0;

		// Every slot starts out marked for hiding. SetAction removes each slot it uses, and
		// whatever is left is deactivated after the branches.
		System.Collections.Generic.List<Button> buttonsToHide = new System.Collections.Generic.List<Button>();
		for( int i = 0; i < m_axButtonAction.Length; ++i )
		{
			buttonsToHide.Add( m_axButtonAction[i] );
		}
		if( xPersonnel.m_eMode == EPersonnelMode.Working )
		{
			m_xTextLabel1.text = LocalizationManager.L( "Status" );
			m_xTextValue1.text = LocalizationManager.L( xPersonnel.m_eWorkStatus );

			if( xPersonnel.m_bFired == true )
			{
				m_xTextLabel3.text = LocalizationManager.L( "Leaving on" );
				m_xTextValue3.text = eMath.Date( xPersonnel.m_xDate );
			}

			// An idle worker can get up to five buttons: Driver and Leave when driving a vehicle,
			// Engineer when assigned to service, and Fire and Select Vehicle unless they are the
			// player or already fired.
			if( xPersonnel.m_eWorkStatus == EPersonnelWorkStatus.Idle )
			{
				if( m_xPersonnel.m_xVehicleDriving != null )
				{
					SetAction( iActionId++, EButtonAction.Driver, LocalizationManager.R( "Driver" ), buttonImageDriver, ref buttonsToHide );

					SetAction( iActionId++, EButtonAction.VehicleLeave, LocalizationManager.R( "Leave" ), buttonImageVehicleLeave, ref buttonsToHide );
				}

				if( m_xPersonnel.m_xVehicleService != null )
				{
					SetAction( iActionId++, EButtonAction.Engineer, LocalizationManager.R( "Engineer" ), buttonImageEngineer, ref buttonsToHide );
				}

				if( m_xPersonnel.m_bPlayer == false && m_xPersonnel.m_bFired == false )
				{
					SetAction( iActionId++, EButtonAction.Fire, LocalizationManager.R( "Fire" ), buttonImageFire, ref buttonsToHide );
				
					SetAction( iActionId++, EButtonAction.Vehicle, LocalizationManager.R( "Select Vehicle" ), buttonImageVehicle, ref buttonsToHide );
				}
			}

			if( xPersonnel.m_eWorkStatus == EPersonnelWorkStatus.Working )
			{
				SetAction( iActionId++, EButtonAction.Cancel, LocalizationManager.R( "Cancel" ), buttonImageCancel, ref buttonsToHide );
			}

			if( xPersonnel.m_eWorkStatus == EPersonnelWorkStatus.Unpaid )
			{
				// Unpaid staff are flagged by tinting the title image.
				m_xTitleImage.color = eGfx.Color( 0xF15252FF );
			}
		}
		else
		if( xPersonnel.m_eMode == EPersonnelMode.Available )
		{
			m_xTextLabel3.text = LocalizationManager.L( "Available" );
			m_xTextValue3.text = eMath.Date( xPersonnel.m_xDate );

			SetAction( iActionId++, EButtonAction.Hire, LocalizationManager.R( "Hire" ), buttonImageHire, ref buttonsToHide );
			SetAction( iActionId++, EButtonAction.Reject, LocalizationManager.R( "Reject" ), buttonImageFire, ref buttonsToHide );
		}
		else
		{
			m_xTextLabel1.text = LocalizationManager.L( "Hired" );
			m_xTextValue1.text = string.Empty;

			m_xTextLabel3.text = LocalizationManager.L( "Starts working on" );
			m_xTextValue3.text = eMath.Date( xPersonnel.m_xDate );
		}

		for( int i = 0; i < buttonsToHide.Count; ++i )
		{
			buttonsToHide[i].gameObject.SetActive( false );
		}

		m_axUpgrade[0].Update( xPersonnel, xPersonnel.m_xDriver );
		m_axUpgrade[1].Update( xPersonnel, xPersonnel.m_xTruckDriver );
		m_axUpgrade[2].Update( xPersonnel, xPersonnel.m_xEngineer );

		m_xTextXP.text = eMath.Num( xPersonnel.m_iXP ) + "XP";
		m_xTextLevel.text = LocalizationManager.L( "LevelReadout",  xPersonnel.m_iLevel.ToString() );
		m_xSliderXP.value = 100 * xPersonnel.GetProgressStatus();
	}

	/// <summary>
	/// Deactivates all six action slots at once, without the per-slot bookkeeping that SetContent
	/// does.
	/// </summary>
	private void HideActions()
	{
		foreach( Button xButton in m_axButtonAction )
		{
			xButton.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// Makes the slot visible, sets its tooltip and icon from the child "btnImage", and records the
	/// action it triggers.
	/// </summary>
	private void SetAction( int iId, EButtonAction eAction, string sText, Sprite icon, ref System.Collections.Generic.List<Button> buttonsToHide )
	{
		buttonsToHide.Remove( m_axButtonAction[iId] );
		m_axButtonAction[iId].GetComponent<ToolTip>().Text = sText;
		m_axButtonAction[iId].gameObject.SetActive( true );
		m_axButtonAction[iId].transform.FindDeepChild<Image>( "btnImage" ).sprite = icon;

		m_aeActionButtonId[iId] = eAction;
	}


	#region Show/Hide

	public bool isShown()
	{
		return m_bShown;
	}

	public void Show( TPersonnel xPersonnel )
	{
		// The vehicle properties panel is hidden first, so the two panels are not shown at the
		// same time.
		FormManager.me.formVehicleProperties.Hide();

		// Before Start has run the widgets do not exist yet. The person is stored and the object
		// activated, and Start then fills the content and takes focus.
		if( m_bInitialized == false )
		{
			m_xPersonnel = xPersonnel;
			gameObject.SetActive( true );
			
			m_bShown = true;

			return;
		}

		// As in the status bar, the slide-in is only replayed when the panel is not already fully
		// shown.
		if( m_bShown == false || gameObject.activeSelf == false || UITransitionManager.me.isInTransition( gameObject ) == true )
		{
			m_bShown = true;
			UITransitionManager.AddTransition( gameObject, EUITransitionType.SlideIn, 0,0, 0.25f );
		}

		SetContent( xPersonnel );

		TInput.SetFocus( this );
	}

	public void Hide()
	{
		if( m_bShown == true )
		{
			UITransitionManager.AddTransition( gameObject, EUITransitionType.SlideOut, 0,0, 0.25f );
		}

		m_bShown = false;

		// Clearing the person makes later Refresh calls do nothing until Show is called again.
		m_xPersonnel = null;
	}

	#endregion Show/Hide
	

	#region Events

	public void OnCloseClick()
	{
		Hide();
	}

	public void OnActionClick( int iAction )
	{
		// Maps the clicked slot to the action that SetContent stored for it.
		EButtonAction eAction = m_aeActionButtonId[iAction];

		if( eAction == EButtonAction.Hire )
		{
			PersonnelManager.me.PersonnelHireQuery( m_xPersonnel );
		}

		if( eAction == EButtonAction.Reject )
		{
			PersonnelManager.me.PersonnelReject( m_xPersonnel );
		}

		if( eAction == EButtonAction.Fire )
		{
			PersonnelManager.me.PersonnelFireQuery( m_xPersonnel );
		}

		if( eAction == EButtonAction.Driver )
		{
			FormManager.me.formVehicleProperties.Show( m_xPersonnel.m_xVehicleDriving.m_xGameVehicle );
		}

		if( eAction == EButtonAction.Engineer )
		{
			FormManager.me.formVehicleProperties.Show( m_xPersonnel.m_xVehicleService.m_xGameVehicle );
		}
		
		if( eAction == EButtonAction.Vehicle )
		{
			System.Collections.Generic.List<TVehicle>	axVehicle = new System.Collections.Generic.List<TVehicle>();

			// Offers vehicles that are not rent-due, that are free or already driven by this
			// person, and whose requirements this person meets.
			foreach( TVehicle xVehicle in VehicleManager.me.m_axVehicle )
			{
				if( xVehicle.m_eStatus == EVehicleStatus.RentDue )
					continue;

				if( xVehicle.m_xPersonnelDriver == null || xVehicle.m_xPersonnelDriver == m_xPersonnel )
				{
					if( xVehicle.m_xVehicle.Requirements.Check( m_xPersonnel ) )
					{
						axVehicle.Add( xVehicle );
					}
				}
			}

			FormManager.me.formListSelect.Show( new TListAdapterVehicleDetail( "AvailableVehicles", axVehicle, OnSelectVehicleListCallback ), null );
		}

		if( eAction == EButtonAction.VehicleLeave )
		{
			// After the driver leaves the vehicle, the list, vehicle and personnel panels are
			// refreshed to reflect the change.
			m_xPersonnel.m_xVehicleDriving.m_xGameVehicle.UnassignVehicleDriving();

			FormManager.me.formList.Refresh();
			FormManager.me.formVehicleProperties.Refresh();
			FormManager.me.formPersonnelProperties.Refresh();
		}
	}

	public void OnUpgradeClick( int iUpgrade )
	{
		PersonnelManager.me.PersonnelUpgradeQuery( m_xPersonnel, iUpgrade );
	}

	private void OnSelectVehicleListCallback( TListAdapter xList, TVehicle xVehicle, int iIndex )
	{
		MainMusic.Play( ESoundEffect.MenuClick );

		// Assigns the chosen vehicle to the shown person, refreshes the related panels, then
		// closes the selection list.
		xVehicle.AssignVehicleDriving( m_xPersonnel );

		FormManager.me.formList.Refresh();
		FormManager.me.formVehicleProperties.Refresh();
		FormManager.me.formPersonnelProperties.Refresh();
		FormManager.me.formListSelect.Hide();
	}

	#endregion Events

	private void Start()
	{
		this.Initialize();

		// A person stored by Show before initialization is rendered now. With no person, the panel
		// starts inactive.
		if( m_xPersonnel != null )
		{
			SetContent( m_xPersonnel );

			TInput.SetFocus( this );
		}
		else
			gameObject.SetActive( false );
	}
}

/// <summary>
/// One upgrade row: five star images and an upgrade button, all found under the transform given to
/// Initialize.
/// </summary>
public class TUIPersonnelUpgrade
{
	public Image[]			m_axImageStars;
	public Button			m_xButtonUpgrade;


	public TUIPersonnelUpgrade()
	{
	}

	public void Initialize( Transform xTransform )
	{
		m_axImageStars = new Image[5];
		m_axImageStars[0]	= xTransform.FindDeepChild<Image>( "Star1" );
		m_axImageStars[1]	= xTransform.FindDeepChild<Image>( "Star2" );
		m_axImageStars[2]	= xTransform.FindDeepChild<Image>( "Star3" );
		m_axImageStars[3]	= xTransform.FindDeepChild<Image>( "Star4" );
		m_axImageStars[4]	= xTransform.FindDeepChild<Image>( "Star5" );

		m_xButtonUpgrade	= xTransform.FindDeepChild<Button>( "btnUpgrade" );
	}

	public void Update( TPersonnel xPersonnel, TPersonnelUpgrade xUpgrade )
	{
		// The upgrade button appears only for a working person with upgrades left, and only while
		// this upgrade's level is below the five-star cap.
		m_xButtonUpgrade.gameObject.SetActive( xPersonnel.m_eMode == EPersonnelMode.Working 
			&& xPersonnel.m_iAvailableUpgrade > 0
			&& xUpgrade.m_iLevel < 5 );

		for( int i = 0; i < 5; i++ )
		{
			// Stars below the level are white and the rest get the other tint. For example, level
			// 3 lights stars 0 to 2 and leaves stars 3 and 4 tinted.
			m_axImageStars[i].color = ( xUpgrade.m_iLevel > i ? 
				Color.white :
				eGfx.Color( 0x727272FF ) );
		}
	}
}
