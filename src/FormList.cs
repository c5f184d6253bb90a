/*
 * Shows a TListAdapter's items in a sliding panel with a title, an item count and an optional sort
 * button. Show stores the adapter and callbacks, fires and clears any previous close callback,
 * registers sort support with the administration form, slides in, fills the list and takes input
 * focus. The first Show only activates the object; Start then finds the child widgets and fills
 * the list. The sort callback receives this list and a change flag, and its owner calls Sort with
 * its own index so that index persists between openings. Hide slides out and runs the close
 * callback once.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FormList : TList
{	
	/// <summary>
	/// Shown state is set before the slide-in finishes and cleared on Hide; OnCanSetFocus uses it,
	/// so a hidden list cannot take focus.
	/// </summary>
	private bool		 	m_bShown = false;
	private bool		 	m_bInitialized = false;

	private	TextMeshProUGUI	m_xTextTitle;
	private TextMeshProUGUI	m_xTextFooterCount;

	private Button			m_xBtnSort;
	private TextMeshProUGUI	m_xTextSortName;
	private Image			m_xImageSortAsc;
	private Image			m_xImageSortDes;

	/// <summary>
	/// Each callback is run at most once: Hide and Show clear it after calling it.
	/// </summary>
	EventListClose			OnListClose;
	EventListSort			OnListSort;

	private void Initialize()
	{
		if(m_bInitialized) return;

		m_bInitialized = true;
			
		m_xTextTitle = transform.FindDeepChild<TextMeshProUGUI>("textTitle");
		m_xTextFooterCount = transform.FindDeepChild<TextMeshProUGUI>("textFooterCount");
		m_xScroll = transform.FindDeepChild<ScrollRect>("ScrollView");

		m_xBtnSort		= transform.FindDeepChild<Button>("btnSort");
		m_xTextSortName	= transform.FindDeepChild<TextMeshProUGUI>("textSortName");
		m_xImageSortAsc	= transform.FindDeepChild<Image>("imgSortAsc");
		m_xImageSortDes	= transform.FindDeepChild<Image>("imgSortDes");
	}

	public void Refresh()
	{
		if(m_xAdapter == null) return;
		
		SetContent(m_xAdapter);
	}
	
	public bool Refresh( string sName )
	{
		// Refreshes only when the named list is the one displayed and returns false otherwise;
		// with no adapter the current name is empty.
		if(GetListName() != sName) return false;
		
		ListRefresh();
		m_xTextFooterCount.text = m_xAdapter.GetItemCount().ToString();
		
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

		// The sort button is visible only when a sort callback is registered.
		m_xBtnSort.gameObject.SetActive(OnListSort != null);

		m_xTextFooterCount.text = xAdapter.GetItemCount().ToString();

		// Gives the adapter a back reference before ListSetContent uses it.
		xAdapter.m_xList = this;

		if(OnListSort != null)
		{
			// Passing false re-applies the stored sort without advancing it, so items keep their
			// order after the list is filled again.
			OnListSort(this, false);
		}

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
				// Back closes the list only when the tutorial allows it and is consumed while
				// blocked; after a close it is reported unhandled.
				if (TutorialManager.GetTutorial<HQTutorial>().CloseListControlEnabled())
					Hide();
				else
					return true;
				break;

			case EInputAction.Alternate:
				// Alternate moves to the next sort, the same as the sort button.
				if(OnListSort != null)
				{
					OnListSort(this, true);
					ListRefresh();
				}
				return true;
		}

		return false;
	}

	public bool isShown()
	{
		return m_bShown;
	}

	public void Show(TListAdapter xAdapter,EventListClose xOnListClose = null, EventListSort xOnListSort = null)
	{
		if(OnListClose != null)
		{
			OnListClose();
			OnListClose = null;
		}

		// register the sort callback with the top formAdministration when showing with one or when it has changed
		if((!m_bShown && xOnListSort != null) || xOnListSort != OnListSort)
		{
			FormManager.me.formAdministration.OnShowSortList(xOnListSort != null);
		}

		OnListClose = xOnListClose;
		OnListSort = xOnListSort;

		m_xAdapter = xAdapter;
		
		// Start has not run yet, so the widget fields are unset; Start fills the list from the
		// stored adapter and takes focus.
		if(!m_bInitialized)
		{
			// defer initialisation till Start(), i.e. the next update after instantiation has completed
			gameObject.SetActive(true);
			m_bShown = true;
			return;
		}

		// Slides in when the panel is hidden, inactive or still in a transition, such as a
		// slide-out that has not finished.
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
			// hiding the form, unregister the sort callback with the top formAdministration
			FormManager.me.formAdministration.OnShowSortList(false);
			UITransitionManager.AddTransition (gameObject, EUITransitionType.SlideOut);
		}

		// Cleared even when already hidden; a pending close callback still fires.
		m_bShown = false;

		if(OnListClose != null)
		{
			OnListClose();
			OnListClose = null;
		}
	}
	
	public void OnCloseClick()
	{
		if (TutorialManager.GetTutorial<HQTutorial>().CloseListControlEnabled())
			Hide();
	}
	
	public void OnClickSort()
	{
		if(OnListSort != null)
		{
			OnListSort(this, true);
			ListRefresh();
		}
	}

	public void UpdateSortName(string sName)
	{
		// A '-' marks descending order: for "-Level" IndexOf returns 0, so the label shows the
		// localized "Level" with the descending arrow.
		bool bOrderIncrease = (sName.IndexOf('-') == -1);
		
		m_xTextSortName.text = LocalizationManager.L(sName.Replace("-", string.Empty));
		m_xImageSortAsc.gameObject.SetActive(bOrderIncrease);
		m_xImageSortDes.gameObject.SetActive(!bOrderIncrease);
	}

	public void Sort(ref int iType, bool bChangeSort)
	{
		if(bChangeSort)
		{
			// Wraps when the adapter has no next sort name: with sort names for 0 to 2, index 2
			// becomes 0 and not 3.
			if(m_xAdapter.GetSortName(iType + 1) == null)
			{
				iType = 0;
			}
			else
			{
				iType = iType + 1;
			}
		}

		m_xAdapter.Sort(iType);

		UpdateSortName(m_xAdapter.GetSortName(iType));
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
			// With no adapter the panel deactivates, so one placed in the scene stays hidden until
			// Show.
			gameObject.SetActive(false);
		}		
	}
}
