/*
 * Supplies a list view with personnel rows. It keeps the list it was given, reorders it by one of
 * five sort modes, and builds or reuses one row object per index from a prefab loaded once.
 * Refresh takes the constructor's list again and reapplies the last sort mode, so the chosen order
 * carries over. A click, from a row's button or from ClickItem by index, makes the row active in
 * the list and then calls the optional selection callback.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

public class TListAdapterPersonnel : TListAdapter
{
	/// <summary>
	/// The list passed to the constructor; Refresh returns to it before sorting again.
	/// </summary>
	private List<TPersonnel> m_axOriginalPersonnel;
	/// <summary>
	/// Rows are read from this list, so indexes in ClickItem, GetItemObject and the click delegates
	/// follow its current order.
	/// </summary>
	private List<TPersonnel> m_axPersonnel;
	/// <summary>
	/// Last sort mode; -1 means none yet, and Sort does nothing for any value outside 0 to 4.
	/// </summary>
	private int m_iSort = -1;
	EventPersonnelSelectionChanged OnSelectionChanged;

	public TListAdapterPersonnel( string sName, List<TPersonnel> axPersonnel, EventPersonnelSelectionChanged OnChanged = null )
	{
		m_sName = sName;
		m_axOriginalPersonnel = axPersonnel;
		m_axPersonnel = axPersonnel;
		OnSelectionChanged = OnChanged;
	}

	public override void Refresh()
	{
		// With m_iSort still -1 this leaves the constructor's order unsorted.
		m_axPersonnel = m_axOriginalPersonnel;
		Sort( m_iSort );
	}

	public override string GetSortName( int iType )
	{
		// Index order matches Sort; modes 2 and 3 use literal labels, and any other index returns
		// null.
		switch( iType )
		{
		case 0:	return LocalizationManager.R("StartDate");
		case 1:	return LocalizationManager.R("Salary");
		case 2:	return "Salary-";
		case 3:	return "XP-";
		case 4:	return LocalizationManager.R("XP");
		}

		return null;
	}

	public override void Sort( int iType )
	{
		// Stored before the switch, so an unknown mode is remembered too and Refresh reapplies it
		// as a no-op.
		m_iSort = iType;

		// Modes: 0 start date ascending, 1 salary ascending, 2 salary descending, 3 XP descending,
		// 4 XP ascending. Descending modes negate CompareTo: for salaries 100 and 200, mode 2
		// turns -1 into 1 and puts 200 first.
		switch( iType )
		{
		case 0:
			Sort<TPersonnel>( ref m_axPersonnel, delegate( TPersonnel a, TPersonnel b ) { return a.m_xDate.CompareTo( b.m_xDate  ); } );
			break;
		case 1:
			Sort<TPersonnel>( ref m_axPersonnel, delegate( TPersonnel a, TPersonnel b ) { return a.m_fMonthlyCost.CompareTo( b.m_fMonthlyCost ); } );
			break;
		case 2:
			Sort<TPersonnel>( ref m_axPersonnel, delegate( TPersonnel a, TPersonnel b ) { return -a.m_fMonthlyCost.CompareTo( b.m_fMonthlyCost ); } );
			break;
		case 3:
			Sort<TPersonnel>( ref m_axPersonnel, delegate( TPersonnel a, TPersonnel b ) { return -a.m_iXP.CompareTo( b.m_iXP ); } );
			break;
		case 4:
			Sort<TPersonnel>( ref m_axPersonnel, delegate( TPersonnel a, TPersonnel b ) { return a.m_iXP.CompareTo( b.m_iXP ); } );
			break;
		}
	}

	public override void ClickItem( int iIndex )
	{
		// Negative or past-the-end indexes are ignored instead of throwing.
		if( iIndex < 0 || iIndex >= m_axPersonnel.Count )
			return;

		TPersonnel Personnel = m_axPersonnel[iIndex];

		OnItemClicked( Personnel, null, iIndex );
	}

	public override int GetItemCount()
	{
		return m_axPersonnel.Count;
	}

	public override int GetItemHeight(int iIndex)
	{
		// Every row has the same height, whatever its index.
		return 71;
	}
	
	private void OnItemClicked( TPersonnel xPersonnel, GameObject xItem, int iIndex )
	{
		// Updates the list's active index before notifying the callback with this adapter, the
		// person and the index.
		m_xList.ListSetActiveIndex( iIndex, false );
		
		if( OnSelectionChanged != null )
		{
			OnSelectionChanged( this, xPersonnel, iIndex );
		}
	}
	

	/// <summary>
	/// Loaded from Resources on first use and then shared by all instances of this adapter.
	/// </summary>
	static GameObject personnelPrefab = null;

	// List adapter functions
	public override GameObject GetItemObject( int iIndex, GameObject existingItem )
	{
		TPersonnel          personnel = m_axPersonnel[iIndex];
		
		GameObject newObj;
		// A null existingItem means a new row from the prefab; otherwise the given row is
		// refilled.
		if( existingItem == null )
		{
			if (personnelPrefab == null)
			{
				personnelPrefab = Resources.Load("Menu/Prefabs/PersonnelListItem") as GameObject;
			}
			
			newObj = (GameObject)GameObject.Instantiate(personnelPrefab);
		}
		else
		{
			newObj = existingItem;
		}
		
		newObj.SetActive (true);

		Image TitleImageImage = newObj.transform.FindDeepChild<Image>("imgTitleImage");
		TextMeshProUGUI NameText = newObj.transform.FindDeepChild<TextMeshProUGUI>("textName");
		TextMeshProUGUI FunctionText = newObj.transform.FindDeepChild<TextMeshProUGUI>("textFunction");
		TextMeshProUGUI AvailableLabel = newObj.transform.FindDeepChild<TextMeshProUGUI>("labelAvailable");
		TextMeshProUGUI AvailableText = newObj.transform.FindDeepChild<TextMeshProUGUI>("textAvailable");
		TextMeshProUGUI SalaryText = newObj.transform.FindDeepChild<TextMeshProUGUI>("textSalary");

		Button SelectButton       = newObj.GetComponent<Button>();

		// Clearing first matters when a row is reused: otherwise each rebinding adds another
		// handler and one click fires several times.
		SelectButton.onClick.RemoveAllListeners();
		// The delegate captures iIndex and looks the person up in m_axPersonnel when clicked, not
		// when bound.
		SelectButton.onClick.AddListener( delegate { OnItemClicked( m_axPersonnel[iIndex], newObj, iIndex ); });

		NameText.text = personnel.m_sName;
		FunctionText.text = personnel.m_sFunction;
		AvailableText.text = eMath.Date(personnel.m_xDate);
		SalaryText.text = eMath.NumToCurrency( (int)personnel.m_fMonthlyCost );
		

		// The first matching branch wins: availability mode, then hired, then fired, and only then
		// the work status.
		if( personnel.m_eMode == EPersonnelMode.Available )
		{
			AvailableLabel.text  = LocalizationManager.L( "Available on" );

			System.DateTime Tomorrow = MainGame.me.Game.Time;
			// A date whose day of year and year are both at or before the game time is shown as
			// tomorrow; with the game at 10 March, a date of 5 March that year shows 11 March.
			if( personnel.m_xDate.DayOfYear <= Tomorrow.DayOfYear && personnel.m_xDate.Year <= Tomorrow.Year )
			{
				Tomorrow = Tomorrow.AddDays( 1 );
				AvailableText.text = eMath.Date(Tomorrow);
			}
		}
		else if( personnel.m_eMode == EPersonnelMode.Hired )
		{
			AvailableLabel.text  = LocalizationManager.L( "Starting on" );
			TitleImageImage.color = eGfx.Color(0x52c844ff);
		}
		else if( personnel.m_bFired )
		{
			AvailableLabel.text  = LocalizationManager.L( "Leaving on" );
			TitleImageImage.color = eGfx.Color(0xf15252ff);
		}
		else
		{
			switch( personnel.m_eWorkStatus )
			{
				case EPersonnelWorkStatus.Injured:
				AvailableLabel.text  = LocalizationManager.L( "Status" );
				AvailableText.text  = LocalizationManager.L( "Injured" );
				TitleImageImage.color = eGfx.Color(0xf15252ff);
				break;
				case EPersonnelWorkStatus.Sick:
				AvailableLabel.text  = LocalizationManager.L( "Status" );
				AvailableText.text  = LocalizationManager.L( "Sick" );
				TitleImageImage.color = eGfx.Color(0xf15252ff);
				break;
				case EPersonnelWorkStatus.Unpaid:
				AvailableLabel.text  = LocalizationManager.L( "Status" );
				AvailableText.text  = LocalizationManager.L( "Unpaid" );
				TitleImageImage.color = eGfx.Color(0xf15252ff);
				break;
				default:
				// Working normally: label and date text are blanked.
				AvailableLabel.text  = string.Empty;
				AvailableText.text  = string.Empty;
				break;
			}
		}

		// Records which row object now shows this person.
		personnel.m_xUIObject = newObj;
		// Each built row starts Normal, which also sets the stripe colour for its index.
		SetItemState( newObj, EListItemState.Normal, iIndex );

		return newObj;
	}

	public override void SetItemState( GameObject xItem, EListItemState eState, int iIndex )
	{
		Image BackgroundImage = xItem.transform.FindDeepChild<Image>("imgBackground");
		
		// Selected rows are a lighter blue when the list has input focus and a darker blue
		// otherwise; other rows stripe by index parity, so index 3 (3 & 1 = 1) is grey and index 4
		// is white.
		if( eState == EListItemState.Selected )
		{		
			BackgroundImage.color = eGfx.Color( m_xList.HasInputFocus() ? 0x77a5c8ff : 0x5585a8ff );
		}
		else if( (iIndex & 1) > 0 )
		{
			BackgroundImage.color = new Color( 0.8f, 0.8f, 0.8f );
		}
		else
		{
			BackgroundImage.color = Color.white;
		}
	}
}
