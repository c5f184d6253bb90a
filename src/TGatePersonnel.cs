/*
 * Fills one personnel slot of a gate panel; it is a plain class that drives widgets found under a
 * transform. Initialize must run before Update to look up the widgets and build two action
 * buttons. Update shows one of three states: a locked slot that needs an upgrade, an empty slot,
 * or an assigned person with their vehicle's task. It then rebuilds up to two action buttons and
 * records each button's action name in m_asButtonAction, so the owner can match a pressed button
 * to an action.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class TGatePersonnel 
{
	private Image				m_xPersonnelBackground;
	private Image				m_xPersonnelTitleImage;

	private TextMeshProUGUI 	m_xPersonnelTextName;
	private TextMeshProUGUI 	m_xPersonnelTextFunction;

	private TextMeshProUGUI 	m_xPersonnelLabel1;
	private TextMeshProUGUI 	m_xPersonnelLabel2;

	private TextMeshProUGUI 	m_xPersonnelText1;
	private TextMeshProUGUI 	m_xPersonnelText2;

	private Slider				m_xPersonnelSliderProgress;
	private TextMeshProUGUI		m_xPersonnelTextProgress;

	/// <summary>
	/// m_iAction counts the buttons turned on by the last Update; m_asButtonAction keeps a name per
	/// button, and entries past that count keep names from earlier updates.
	/// </summary>
	public int					m_iAction;
	public Button[]				m_axButtonAction;
	public string[]				m_asButtonAction;

	public void Initialize( Transform xTransform )
	{
		m_xPersonnelBackground 		= xTransform.FindDeepChild<Image>( "imgPersonnelBackground" );
		m_xPersonnelTitleImage 		= xTransform.FindDeepChild<Image>( "imgPersonnelTitleImage" );

		m_xPersonnelTextName 		= xTransform.FindDeepChild<TextMeshProUGUI>( "textPersonnelName" );
		m_xPersonnelTextFunction 	= xTransform.FindDeepChild<TextMeshProUGUI>( "textPersonnelFunction" );

		m_xPersonnelLabel1 			= xTransform.FindDeepChild<TextMeshProUGUI>( "labelPersonnel1" );
		m_xPersonnelLabel2 			= xTransform.FindDeepChild<TextMeshProUGUI>( "labelPersonnel1" );

		m_xPersonnelText1 			= xTransform.FindDeepChild<TextMeshProUGUI>( "textPersonnel1" );
		m_xPersonnelText2 			= xTransform.FindDeepChild<TextMeshProUGUI>( "textPersonnel2" );

		m_xPersonnelSliderProgress	= xTransform.FindDeepChild<Slider>( "sliderProgress" );
		m_xPersonnelTextProgress 	= xTransform.FindDeepChild<TextMeshProUGUI>( "textProgress" );

		// Exactly two buttons; Update adds at most two actions, which keeps AddAction inside the
		// arrays.
		m_axButtonAction			= new Button[2];
		m_asButtonAction			= new string[2]{string.Empty, string.Empty};

		m_axButtonAction[0]			= xTransform.FindDeepChild<Button>( "btnAction1" );
		m_axButtonAction[1]			= xTransform.FindDeepChild<Button>( "btnAction2" );
	}

	private void ClearActions()
	{
		// Only the count is reset and the buttons hidden; the stored names are overwritten as
		// actions are added.
		m_iAction = 0;

		foreach(Button b in m_axButtonAction)
		{
			b.gameObject.SetActive(false);
		}
	}

	private void AddAction( string sAction )
	{
		// Empty names are skipped without taking a slot, so if only sAction2 is set it lands on
		// button 0.
		if(sAction == string.Empty)
		{
			return;
		}

		m_asButtonAction[m_iAction] = sAction;

		m_axButtonAction[m_iAction].gameObject.SetActive(true);

		
		// The ToolTip component is optional; a button without one only gets its action name
		// stored.
		ToolTip tip = m_axButtonAction[m_iAction].GetComponent<ToolTip>();
		if(tip != null)
		{
			tip.Text = sAction;
		}
		
		m_iAction++;
	}

	public void Update( int iIndex, TPersonnel xPersonnel, TGate xGate )
	{
		// Cleared first so that text from a previous person does not remain in the empty or locked
		// states.
		m_xPersonnelTextName.text = string.Empty;
		m_xPersonnelTextFunction.text = string.Empty;

		string sAction1 = string.Empty;
		string sAction2 = string.Empty;

		// A slot is locked at or beyond m_iUpgradeWorker, except slot 0 once m_xWorker0 is set.
		// For example, with m_iUpgradeWorker 1, slot 0 is open and slot 1 is locked; with 0, slot
		// 0 is locked only while m_xWorker0 is null. The person passed in is ignored here.
		if(iIndex >= xGate.m_iUpgradeWorker && !(iIndex == 0 && xGate.m_xWorker0 != null))
		{
			m_xPersonnelTitleImage.color = eGfx.Color(0xC8444490U);
			m_xPersonnelBackground.color = eGfx.Color(0xA3A3A3FFU);

			m_xPersonnelTextFunction.text = LocalizationManager.L("Personnel upgrade required.");

			m_xPersonnelText1.gameObject.SetActive(false);
			m_xPersonnelText2.gameObject.SetActive(false);
			
			m_xPersonnelLabel1.gameObject.SetActive(false);
			m_xPersonnelLabel2.gameObject.SetActive(false);

			m_xPersonnelSliderProgress.transform.parent.gameObject.SetActive(false);

			// A locked slot 0 still offers AssignPlayer; other locked slots get no buttons.
			if(iIndex == 0)
			{
				sAction1 = "AssignPlayer";
			}
		}
		else if(xPersonnel == null)
		{
			m_xPersonnelTitleImage.color = eGfx.Color(0x448FC890U);
			m_xPersonnelBackground.color = eGfx.Color(0xA3A3A3FFU);

			m_xPersonnelTextFunction.text = LocalizationManager.L("Personnel not assigned");

			m_xPersonnelText1.gameObject.SetActive(false);
			m_xPersonnelText2.gameObject.SetActive(false);
			
			m_xPersonnelLabel1.gameObject.SetActive(false);
			m_xPersonnelLabel2.gameObject.SetActive(false);

			m_xPersonnelSliderProgress.transform.parent.gameObject.SetActive(false);

			sAction1 = "Assign";
			sAction2 = "AssignPlayer";
		}
		else
		{
			// The vehicle comes from the person's service record and is null when they have none.
			TVehicle xVehicle = (xPersonnel.m_xVehicleService == null) ? null : xPersonnel.m_xVehicleService.m_xGameVehicle;

			m_xPersonnelTextName.text = xPersonnel.m_sName;
			m_xPersonnelTextFunction.text = LocalizationManager.L( "EngineerLevelReadout", xPersonnel.m_xEngineer.m_iLevel.ToString(), string.Empty, string.Empty, string.Empty );

			m_xPersonnelSliderProgress.transform.parent.gameObject.SetActive(false);

			if(xVehicle != null)
			{
				EVehicleStatus eStatus = xVehicle.m_eStatus;
				string sActionText = string.Empty;

				switch(eStatus)
				{
				case EVehicleStatus.Maintenance:	sActionText = "Maintenance"; 	break;
				case EVehicleStatus.Upgrade:		sActionText = "Upgrade"; 		break;
				// The action set here is replaced below whenever the status is at or above
				// Maintenance.
				case EVehicleStatus.Refueling:		sActionText = "Refueling"; 		sAction1 = "StartRefuel"; 	break;
				default:							sActionText = "Driver"; 		break;
				}

				// Depends on enum order: statuses numbered from Maintenance upward count as busy
				// with a task and show its progress instead of the idle row.
				if((int)eStatus >= (int)EVehicleStatus.Maintenance)
				{
					m_xPersonnelText1.gameObject.SetActive(false);

					// With valid requirements the task is running and can be cancelled; otherwise
					// the requirements text is shown and the vehicle can be released.
					if( xVehicle.m_xTask.m_bRequirementsValid )
					{
						sAction1 = "Cancel";

						m_xPersonnelSliderProgress.transform.parent.gameObject.SetActive(true);
						m_xPersonnelTextProgress.text = xVehicle.m_xTask.GetInfoString(false);
						// Progress is scaled by 100, so a progress of 0.25 sets the slider to 25.
						m_xPersonnelSliderProgress.value = 100.0f * xVehicle.m_xTask.Progress();
					}
					else
					{
						sAction1 = "Release";

						m_xPersonnelSliderProgress.transform.parent.gameObject.SetActive(true);
						m_xPersonnelTextProgress.text = xVehicle.m_xTask.m_sRequirementsInfo;
						m_xPersonnelSliderProgress.value = 100.0f * xVehicle.m_xTask.Progress();

						m_xPersonnelTitleImage.color = eGfx.Color( 0xC8444490U );
					}
				}
				else
				{
					m_xPersonnelSliderProgress.transform.parent.gameObject.SetActive(false);
					m_xPersonnelLabel1.gameObject.SetActive(true);
					m_xPersonnelText1.gameObject.SetActive(true);
					// For other statuses the row reads Idle with the localized status name,
					// "Driver" by default.
					m_xPersonnelLabel1.text = LocalizationManager.L("Idle");
					m_xPersonnelText1.text = LocalizationManager.L(sActionText);
				}

			}
			else
			{
				// A person with no vehicle gets only colours and no action buttons, because both
				// action names stay empty.
				m_xPersonnelTitleImage.color = eGfx.Color( 0x448FC8FFU );
				m_xPersonnelBackground.color = eGfx.Color( 0xFFFFFFFFU );
			}
		}
		
		// The buttons are rebuilt on every Update, so each call fully sets which actions are
		// visible.
		ClearActions();
		AddAction(sAction1);
		AddAction(sAction2);
	}
}
