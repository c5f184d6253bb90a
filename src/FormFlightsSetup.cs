/*
 * Runs the daily flight selection form. Show copies FlightManager's available flights into a local
 * list, wraps it in a TListAdapterUserFlight, pauses the game and selects the Accept button. Each
 * adapter refresh recounts the user-handled flights and their fees for the header and refreshes
 * the task flight list. Accept checks FlightManager's user flight count against the level limit
 * and, once confirmed, records the day's flight and task counts. Skipping instead clears every
 * handled flag. Both paths then check for game over, switch administration to HQ, maybe start the
 * controls tutorial and Hide, which announces the new day.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class FormFlightsSetup : TList
{
	private TextMeshProUGUI m_xTextName;
	private TextMeshProUGUI m_xTextNumFlights;
	private TextMeshProUGUI m_xTextFees;
	private Button m_xBtnAccept;	
	private List<TFlight> m_axUserFlight;
	
	[HideInInspector]
	public bool m_bShown;
	[HideInInspector]
	public bool m_bInitialized;

    /// <summary>
    /// The maximum number of flights the player may handle; each initialized Show replaces it with
    /// the limit for the current level.
    /// </summary>
    private int flightCount = 2;
	
	private void SelectAccept()
	{
		// Index -1 means no row is highlighted; OnSetFocus and the Up and Accept handlers read -1
		// as the Accept button being selected.
		ListSetActiveIndex(-1, false);
		m_xBtnAccept.Select();		
	}
	
	public override bool OnCanSetFocus()
	{
		return m_bShown;
	}

	public override void OnSetFocus(bool bFocus)
	{
		if (bFocus)
		{
			if (m_iActiveIndex == -1)
			{
				m_xBtnAccept.Select();
			}
			else
			{
				ListSetActiveIndex(m_iActiveIndex, true);						
			}
		}		
	}

	public override bool OnInputAction(EInputAction eAction)
	{		
		if (base.OnInputAction(eAction))
		{
			return true;
		}		
		
		switch (eAction)
		{
			case EInputAction.Up:
			{
				// Up from the first row (0), or from the button (-1), lands on the Accept button
				// instead of wrapping.
				if (m_iActiveIndex <= 0)
				{
					SelectAccept();
				}
				else
				{
					MoveUp();
				}
			}
			return true;
						
			case EInputAction.Down:
			{
				MoveDown();
			}
			return true;
						
			case EInputAction.Accept:
			{
				MainMusic.Play(ESoundEffect.MenuClick);
				// The click sound plays either way; with a row active, the case breaks out of the
				// switch and the method returns false.
				if (m_iActiveIndex < 0)
				{					
					m_xBtnAccept.onClick.Invoke();
					return true;
				}		
			}
			break;
						
			case EInputAction.Back:
			{
				Cancel();
			}
			return true;			
		}
		
		return false;
	}
	
	public void Initialize()
	{
		if (m_bInitialized)
		{			
			return;			
		}
		m_bInitialized = true;
		m_xBtnAccept = transform.FindDeepChild<Button>("btnAccept");		
		m_xTextName = transform.FindDeepChild<TextMeshProUGUI>("textName");
		m_xTextNumFlights = transform.FindDeepChild<TextMeshProUGUI>("textNumFlights");
		m_xTextFees = transform.FindDeepChild<TextMeshProUGUI>("textFees");
		m_xScroll = transform.FindDeepChild<ScrollRect>("ScrollView");		
	}
	
	public void Refresh()
	{
		UpdateContent();
		ListRefresh();
	}
			
	public void UpdateContent()
	{
		int iFlightNumber = 0;		
		float fFees = 0f;
		// Example: three flights, two of them handled and paying 1500 and 800, show "2/limit" and
		// fees of 2300, truncated to int before formatting.
		foreach (TFlight xFlight in m_axUserFlight)
		{
			if (xFlight.m_bUserHandled)
			{
				iFlightNumber++;
				fFees += xFlight.m_fPay;
			}
		}
		m_xTextName.text = LocalizationManager.L("FlightSetupFor", eMath.Date(MainGame.me.Game.Time), string.Empty, string.Empty, string.Empty);

        m_xTextNumFlights.text = iFlightNumber + "/" + flightCount;

        m_xTextFees.text = eMath.NumToCurrency((int)fFees);
		
	}

	public bool isShown() { return m_bShown; }
	
	public void Show(bool hideOtherForms = true)
	{
		// A first Show before Start only activates the form and creates an empty list; Start sees
		// the non-null list and calls Show(false) for the full setup after Initialize.
		if (!m_bInitialized)
		{
			gameObject.SetActive(true);
			m_axUserFlight = new List<TFlight>();
			m_bShown = true;
			if (hideOtherForms)
			{
				FormManager.me.formList.Hide();			
				FormManager.me.formVehicleProperties.Hide();		
				FormManager.me.formPersonnelProperties.Hide();		
			}
			return;
		}
		if (!m_bShown || !gameObject.activeSelf || UITransitionManager.me.isInTransition(gameObject))
		{
			m_bShown = true;			
			UITransitionManager.AddTransition(gameObject, EUITransitionType.SlideIn, 0, 0, 0.25f);			
		}

        flightCount = FlightManager.GetFlightCountForLevel(MainGame.me.Game.Level);

        // A fresh copy each time; the adapter works on this list, while the accept check and
        // statistics read FlightManager.m_axUserFlight.
        m_axUserFlight = new List<TFlight>();
        foreach (TFlight xFlight in FlightManager.me.m_axAvailableFlight)
        {
            m_axUserFlight.Add(xFlight);
        }
        TListAdapterUserFlight xAdapter = new TListAdapterUserFlight("UserFlights", m_axUserFlight);
        	
        // Keeps the header and the task flight list in step with changes made through the list
        // rows.
        xAdapter.onRefresh += delegate {
            UpdateContent();
            FormManager.me.formTaskFlightList.Refresh();
        };
			
		xAdapter.m_xList = this;
        ListSetContent(xAdapter);
				
		TInput.SetFocus(this);
				
		UpdateContent();
		// Focus is taken first, then the Accept button is selected with no row highlighted.
		SelectAccept();
		
		// Administration is disabled and the game paused while flights are chosen; Hide re-enables
		// administration but leaves the speed as it is.
		FormManager.me.formAdministration.IsActive = false;
		MainGame.me.Game.SetGameSpeed(EGameSpeed.Pause);
		
		if (hideOtherForms)
		{
			FormManager.me.formList.Hide();
			FormManager.me.formVehicleProperties.Hide();		
			FormManager.me.formPersonnelProperties.Hide();		
		}
		
	}
		
	private void Cancel()
	{
        FormManager.me.formQuery.Show(
		    LocalizationManager.L("Flight setup"),
            LocalizationManager.L("WhichFlightsToManage", LocalizationManager.L("Skip all")),
            LocalizationManager.L("Skip all"),
            LocalizationManager.L("Continue setup"),
            delegate(bool bOk) {
			    if (bOk)
			    {
			        // Each listed flight and its m_xOtherFlight lose the handled flag, so
			        // m_xOtherFlight must be non-null for every flight here.
			        foreach (TFlight xFlight in m_axUserFlight)
			        {											
			            xFlight.m_bUserHandled = false;
			            xFlight.m_xOtherFlight.m_bUserHandled = false;
			        }
			        FlightManager.me.m_axUserFlight.Clear();			
			        // Skipping records zero flights and zero tasks for the day.
			        Statistics.SetDayFlightCount(0, 0);
			        MainGame.me.CheckGameOver(true);
					FormManager.me.formAdministration.SelectGroup(EAdminGroup.HQ);
					if (!TutorialManager.IsTutorialActive<GameGoalsTutorial>())
					{
						TutorialManager.StartTutorial<ControlsTutorial>();
					}
					Hide();
			    }
            }
        );
	}
	
	public void Hide()
	{
		if (m_bShown)
		{
			UITransitionManager.AddTransition(gameObject, EUITransitionType.SlideOut, 0, 0, 0.25f);
		}
		m_bShown = false;
		TInput.ReleaseFocus(this);
		// Every Hide shows the new-day message, even when the form was already hidden.
		FormAnimatedMessage.Create(LocalizationManager.L("Start new day"));

		FormManager.me.formAdministration.IsActive = true;
	}
	
	public void OnCloseClick()
	{
		Cancel();		
	}
	
	public void OnAcceptClick()
	{
	    // Example: a limit of 2 with 3 selected shows an error with only an OK button; 2 or fewer
	    // go on to confirmation.
	    if (FlightManager.me.m_axUserFlight.Count > flightCount)
	    {
	        FormManager.me.formQuery.Show(
	            LocalizationManager.L("Flight setup"),
	            flightCount == 1
	                ? LocalizationManager.L("flight_setup_error_single")
	                : LocalizationManager.L("flight_setup_error", flightCount.ToString()),
	            LocalizationManager.L("OK"),
	            null,
	            delegate { });
	    }
	    else
	    {
	        FormManager.me.formQuery.Show(
	            LocalizationManager.L("Flight setup"),
	            LocalizationManager.L("FlightsSetupConfirm"),
	            LocalizationManager.L("Yes"),
	            LocalizationManager.L("No"),
	            delegate(bool bOk)
	            {
	                if (bOk)
	                {
	                    int iUserFlightNum = FlightManager.me.m_axUserFlight.Count;
	                    int iNumTasks = 0;
	                    // Tasks are summed over all selected flights; for example, two flights
	                    // with 3 and 4 tasks record (2, 7).
	                    for (int i = 0; i < iUserFlightNum; i++)
	                    {
	                        TFlight xFlight = FlightManager.me.m_axUserFlight[i];
	                        iNumTasks += xFlight.m_axTask.Count;
	                    }
	                    Statistics.SetDayFlightCount(iUserFlightNum, iNumTasks);
	                    MainGame.me.CheckGameOver(true);
	                    FormManager.me.formAdministration.SelectGroup(EAdminGroup.HQ);
	                    if (!TutorialManager.IsTutorialActive<GameGoalsTutorial>())
	                    {
                            TutorialManager.StartTutorial<ControlsTutorial>();
	                    }
	                    Hide();
	                }
	            }
	        );
	    }
	}
	
	void Start()
	{
		Initialize();
		if (m_axUserFlight != null)
		{			
			Show(false);			
		}
		else
		{
			gameObject.SetActive(false);
		}
	}		
	
}
