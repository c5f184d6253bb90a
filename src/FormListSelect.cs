/*
 * A list panel for picking an item, built like the sortable list but with no sort support and no
 * tutorial checks. Show fires any previous close callback, stores the adapter, slides in when
 * needed, fills the list and takes input focus. On the first Show only the object is activated,
 * and Start finds the child widgets and fills the list. Back and OnCloseClick always close it, and
 * Hide runs the close callback once.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FormListSelect : TList
{
	/// <summary>
	/// Shown state is set before the slide-in finishes and cleared on Hide; OnCanSetFocus uses it.
	/// </summary>
	private bool		 	m_bShown = false;
	private bool		 	m_bInitialized = false;

	private	TextMeshProUGUI	m_xTextTitle;
	private TextMeshProUGUI	m_xTextFooterCount;

	EventListClose			OnListClose;

	private void Initialize()
	{
		if(m_bInitialized) return;

		m_bInitialized = true;

		m_xTextTitle 		= transform.FindDeepChild<TextMeshProUGUI>("textTitle");
		m_xTextFooterCount 	= transform.FindDeepChild<TextMeshProUGUI>("textFooterCount");
		
		m_xScroll = transform.FindDeepChild<ScrollRect>("ScrollView");
	}
	
	public void Refresh()
	{
		if(m_xAdapter == null) return;
		
		SetContent(m_xAdapter);
	}
	
	public bool Refresh( string sName )
	{
		if(GetListName() != sName) return false;
		
		// Unlike the sortable list, this refresh leaves the footer count as it was.
		ListRefresh();
		
		return true;
	}
	
	public string GetListName()
	{
		if(m_xAdapter == null) return string.Empty;
		return m_xAdapter.m_sName;
	}
	
	public void SetContent( TListAdapter xAdapter )
	{	
		m_xTextTitle.text = LocalizationManager.L(m_xAdapter.m_sName);

		m_xTextFooterCount.text = xAdapter.GetItemCount().ToString();
		
		// The adapter gets its back reference before ListSetContent uses it.
		xAdapter.m_xList = this;
		
		ListSetContent(xAdapter);
	}
	
	public override bool OnCanSetFocus()
	{
		return m_bShown;
	}
	
	public override void OnSetFocus(bool bFocus)
	{
		ListSetActiveIndex(m_iActiveIndex, true);
	}
	
	public override bool OnInputAction(EInputAction eAction)
	{
		if(base.OnInputAction(eAction))
		{
			return true;
		}
		
		switch(eAction)
		{
		case EInputAction.Up:		
			return MoveUp();
			
		case EInputAction.Down:	
			return MoveDown();
			
		case EInputAction.Accept:
			m_xAdapter.ClickItem(m_iActiveIndex);
			return true;
			
		case EInputAction.Back:
			// Back always closes this list; the action is then reported unhandled.
			Hide();
			break;
		}
		
		return false;
	}
	
	public bool isShown()
	{
		return m_bShown;
	}
	
	public void Show(TListAdapter xAdapter,EventListClose xOnListClose = null)
	{
		if(OnListClose != null)
		{
			OnListClose();
			OnListClose = null;
		}
		
		OnListClose		= xOnListClose;
		
		m_xAdapter = xAdapter;
		
		// Start has not run yet, so the widget fields are unset; Start fills the list and takes
		// focus.
		if(!m_bInitialized)
		{
			// defer initialisation till Start(), i.e. the next update after instantiation has completed
			gameObject.SetActive(true);
			m_bShown = true;
			return;
		}

		// Slides in when hidden, inactive or still in a transition such as an unfinished
		// slide-out.
		if(!m_bShown || !gameObject.activeSelf || UITransitionManager.me.isInTransition(gameObject))
		{
			m_bShown = true;
			UITransitionManager.AddTransition (gameObject, EUITransitionType.SlideIn);
		}

		SetContent(m_xAdapter);
		
		TInput.SetFocus( this );
	}
	
	public void Hide()
	{
		if(m_bShown)
		{
			UITransitionManager.AddTransition (gameObject, EUITransitionType.SlideOut);
		}
		
		// Cleared even when already hidden; a pending close callback still runs once.
		m_bShown = false;
		
		if(OnListClose != null)
		{
			OnListClose();
			OnListClose = null;
		}
	}
	
	public void OnCloseClick()
	{
		Hide();
	}
	
	// Use this for initialization
	void Start ()
	{	
		Initialize();
		
		if( m_xAdapter != null)
		{
			SetContent(m_xAdapter);
			TInput.SetFocus( this );
		}
		else
		{
			// With no adapter the panel deactivates and stays hidden until Show.
			gameObject.SetActive(false);
		}		
	}
}
