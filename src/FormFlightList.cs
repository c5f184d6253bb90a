/*
 * Displays the flight list in a scrolling panel. Show and RecreateAdapter build a new
 * TListAdapterFlightShort over FlightManager's flights, and Update refreshes it once per second
 * while the panel is shown. Show also makes the first user flight with unfinished tasks the active
 * flight, if none is set yet. Up and Down move the highlight, Accept sends the highlighted flight
 * to the game's gate camera, and Back slides the panel out. Until Initialize has run, Show only
 * activates the object, and Start then applies the content.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FormFlightList : TList
{
	/// <summary>
	/// Visibility flag set by Show and cleared by Hide; it gates focus and the periodic refresh.
	/// </summary>
	private bool m_bShown;
	private bool m_bInitialized;
	[SerializeField]
	private TextMeshProUGUI TitleTextObject;
	/// <summary>
	/// Time.fixedTime at which Update next refreshes; it starts at zero, so the first shown frame
	/// refreshes.
	/// </summary>
	private float m_fNextUpdate;

	public Sprite ImageFlightArrival;
	public Sprite ImageFlightDeparture;

	[HideInInspector]
	public TFlight m_xActiveFlight;

	public void ShowGate()
	{
        // Only fills an empty slot, so an existing choice is kept; if every user flight has
        // completed tasks, it stays null.
        if (m_xActiveFlight == null)
        {
            foreach (TFlight xFlight in FlightManager.me.m_axUserFlight)
            {
                if (!xFlight.m_bTasksCompleted)
                {
                    m_xActiveFlight = xFlight;
                    break;
                }
            }
        }
    }
	
    private void Initialize()
    {
        if (m_bInitialized)
        {
			return;
		}        
		m_bInitialized = true;
		// The guard makes the ScrollRect lookup happen once, whether Start or RecreateAdapter runs
		// first.
		m_xScroll = transform.FindDeepChild<ScrollRect>("ScrollView");				
    }
	
    public void Refresh(bool skipScrollUpdate = false)
    {                       
        if (m_xAdapter != null)
		{
			// The flag is stored on the base list before the update, so ListUpdateContent can
			// leave the scroll position alone; Update passes true so the per-second refresh
			// doesn't jump the view.
			this.skipScrollUpdate = skipScrollUpdate;
            ListUpdateContent(m_xAdapter);
		}		
	}

	public string GetListName()
	{
		if (m_xAdapter == null)
		{
			return string.Empty;
		}
		return m_xAdapter.m_sName;
	}

	public void SetContent(TListAdapter xAdapter)
	{		
		// The title comes from m_xAdapter's name, so m_xAdapter must be set before this call, as
		// Show and RecreateAdapter do.
		TitleTextObject.text=LocalizationManager.L(m_xAdapter.m_sName);
		xAdapter.m_xList = this;		
		ListSetContent(xAdapter);		
	}
		
	public override bool OnCanSetFocus()
	{
		return m_bShown;
	}

	public override void OnSetFocus(bool bFocus)
	{
		if (bFocus)
		{			
			ListSetActiveIndex(m_iActiveIndex, true);						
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
				MoveUp();
			}
			return true;						
			
			case EInputAction.Down:
			{				
				MoveDown();
			}
			return true;
			
			case EInputAction.Accept:
			{
				// The cast relies on the adapter being the TListAdapterFlightShort built by Show
				// or RecreateAdapter, with m_iActiveIndex a valid index into its flight array.
				MainGame.me.ActivateGateCamera (((TListAdapterFlightShort)m_xAdapter).m_axFlight [m_iActiveIndex]);
			}
			return true;

			case EInputAction.Back:
			{				
				Hide(); 				
			}
			return true;			
		}
		
		return false;
	}
	
	public bool isShown() { return m_bShown; }
	
	public void RecreateAdapter(bool skipScrollUpdate = false) {
		Initialize ();
		m_xAdapter = new TListAdapterFlightShort("Flights", FlightManager.me.m_axFlight);
		this.skipScrollUpdate = skipScrollUpdate;
		SetContent (m_xAdapter);
	}

	public void Show()
	{
		m_xAdapter = new TListAdapterFlightShort("Flights", FlightManager.me.m_axFlight);

		ShowGate ();
		// Before initialization the object is only activated; Start then runs Initialize and calls
		// SetContent with the adapter created just above.
		if (!m_bInitialized)
		{									
			gameObject.SetActive(true);
			m_bShown = true;
			return;
		}		
		// The slide-in restarts when the form is hidden, inactive or mid-transition, so reopening
		// during a slide-out still brings it back in.
		if (!m_bShown || !gameObject.activeSelf || UITransitionManager.me.isInTransition(gameObject))
		{
			m_bShown = true;
			UITransitionManager.AddTransition(gameObject, EUITransitionType.SlideIn, 0, 0, 0.25f);			
		}		
		SetContent(m_xAdapter);		
	}

	public void Hide()
	{
		if (m_bShown)
		{
			UITransitionManager.AddTransition(gameObject, EUITransitionType.SlideOut, 0, 0, 0.25f);
		}
		// Focus is released even when the form was already hidden.
		m_bShown = false;
		TInput.ReleaseFocus(this);
	}
	
	public void OnCloseClick()
	{
		Hide();		
	}
	
	void Start()
	{
        Initialize();

        if (m_xAdapter != null)
        {			
            SetContent(m_xAdapter);
        }
        else
        {
            gameObject.SetActive(false);
        }
	}		

	void Update()
	{
		if (m_bShown)
		{
			// Example: shown at fixedTime 5.2 with m_fNextUpdate at 0, it refreshes and schedules
			// the next refresh for 6.2.
			if (Time.fixedTime > m_fNextUpdate) {
				m_fNextUpdate = Time.fixedTime + 1.0f;
				Refresh(true);
			}
		}
	}
	
}
