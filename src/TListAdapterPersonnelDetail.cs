/*
 * Supplies a list view with detailed personnel rows that show driver, truck driver and engineer
 * levels as five-star bars plus a work status line. It keeps no sort and shows the given list in
 * its order. When given requirements, it checks each free person's levels against them. Rows come
 * from a prefab loaded once and are rebuilt or reused in GetItemObject. A click, by button or
 * through ClickItem, tells the personnel tutorial about the person, makes the row active in the
 * list and calls the optional selection callback.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

public class TListAdapterPersonnelDetail : TListAdapter
{
	private List<TPersonnel> m_axPersonnel;
	EventPersonnelSelectionChanged OnSelectionChanged;
	/// <summary>
	/// May be null; then free personnel are shown as Available without level checks.
	/// </summary>
	private TRequirements m_xRequirements;

	public TListAdapterPersonnelDetail( string sName, TRequirements xRequirements, List<TPersonnel> axPersonnel, EventPersonnelSelectionChanged OnChanged = null )
	{
		m_sName = sName;
		m_xRequirements  = xRequirements;
		m_axPersonnel    = axPersonnel;
		OnSelectionChanged = OnChanged;
	}

	public override void ClickItem( int iIndex )
	{
		// Negative or past-the-end indexes are ignored.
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
		// Fixed height for every row.
		return 100;
	}
	
	private void OnItemClicked( TPersonnel xPersonnel, GameObject xItem, int iIndex )
	{
		// The tutorial is told first, then the list selection and the callback follow.
		TutorialManager.GetTutorial<PersonnelTutorial>().SelectPersonnel(xPersonnel);
		m_xList.ListSetActiveIndex(iIndex, false);

		if( OnSelectionChanged != null )
		{
			OnSelectionChanged( this, xPersonnel, iIndex );
		}
	}

	/// <summary>
	/// Loaded from Resources on first use and shared by all instances.
	/// </summary>
	static GameObject personnelDetailItemPrefab = null;

	// List adapter functions
	public override GameObject GetItemObject( int iIndex, GameObject existingItem )
	{
		TPersonnel          personnel = m_axPersonnel[iIndex];
		
		GameObject newObj;
		if( existingItem == null )
		{
			if (personnelDetailItemPrefab == null)
			{
				personnelDetailItemPrefab = Resources.Load("Menu/Prefabs/PersonnelDetailListItem") as GameObject;
			}

			newObj = (GameObject)GameObject.Instantiate(personnelDetailItemPrefab);
		}
		else
		{
			newObj = existingItem;
		}
		
		newObj.SetActive (true);

		Image TitleImageImage = newObj.transform.FindDeepChild<Image>("imgTitleImage");
		TextMeshProUGUI NameText = newObj.transform.FindDeepChild<TextMeshProUGUI>("textName");
		TextMeshProUGUI FunctionText = newObj.transform.FindDeepChild<TextMeshProUGUI>("textFunction");
		TextMeshProUGUI StatusText = newObj.transform.FindDeepChild<TextMeshProUGUI>("textStatus");
		TextMeshProUGUI VehicleText = newObj.transform.FindDeepChild<TextMeshProUGUI>("textVehicle");

		Button SelectButton       = newObj.GetComponent<Button>();
		
		// Cleared so a reused row does not collect one more click handler per rebuild.
		SelectButton.onClick.RemoveAllListeners();
		SelectButton.onClick.AddListener( delegate { OnItemClicked( m_axPersonnel[iIndex], newObj, iIndex ); });

		NameText.text = personnel.m_sName;
		FunctionText.text = personnel.m_sFunction;

		// Stars1 to Stars3 hold the driver, truck driver and engineer levels in that order.
		SetupStars(newObj.transform.FindDeepChild("Stars1"), personnel.m_xDriver.m_iLevel);
		SetupStars(newObj.transform.FindDeepChild("Stars2"), personnel.m_xTruckDriver.m_iLevel);
		SetupStars(newObj.transform.FindDeepChild("Stars3"), personnel.m_xEngineer.m_iLevel);
		// Both texts are cleared first so a reused row shows nothing left over when no branch
		// below sets them.
		VehicleText.text = string.Empty;
		StatusText.text = string.Empty;

		// Injured, sick and unpaid set this false, which skips the vehicle and requirement checks
		// below.
		bool bStatusIsWorking = true;
		switch( personnel.m_eWorkStatus )
		{
			case EPersonnelWorkStatus.Injured:
			StatusText.text = LocalizationManager.L( "Injured" );
			TitleImageImage.color = eGfx.Color(0xf15252ff);
			bStatusIsWorking = false;
			break;
			case EPersonnelWorkStatus.Sick:
			StatusText.text = LocalizationManager.L( "Sick" );
			TitleImageImage.color = eGfx.Color(0xf15252ff);
			bStatusIsWorking = false;
			break;
			case EPersonnelWorkStatus.Unpaid:
			StatusText.text = LocalizationManager.L( "Unpaid" );
			TitleImageImage.color = eGfx.Color(0xf15252ff);
			bStatusIsWorking = false;
			break;
		}

		// Vehicle status
		if( bStatusIsWorking )
		{
			// Driving is checked before servicing; both show Working, the vehicle's trimmed
			// licence plate and a red title.
			if( personnel.m_xVehicleDriving != null )
			{
				StatusText.text = LocalizationManager.L( "Working" );
				VehicleText.text = LocalizationManager.L( "DrivingReadout", personnel.m_xVehicleDriving.m_xGameVehicle.m_sLicensePlate.Trim(), "", "", "" );
				TitleImageImage.color = eGfx.Color(0xf15252ff);
			}
			else if( personnel.m_xVehicleService != null )
			{
				StatusText.text = LocalizationManager.L( "Working" );
				VehicleText.text = LocalizationManager.L( "ServicingReadout", personnel.m_xVehicleService.m_xGameVehicle.m_sLicensePlate.Trim(), "", "", "" );
				TitleImageImage.color = eGfx.Color(0xf15252ff);
			}
			else
			{
				StatusText.text = LocalizationManager.L( "Available" );

				// Both checks run in turn, so if both levels fall short the truck driver message
				// replaces the engineer one: with engineer 3 and heavy 2 required and a person at
				// 1 and 1, the text asks for truck driver 2.
				if( m_xRequirements != null )
				{
					if( m_xRequirements.PersonnelEngineer > personnel.m_xEngineer.m_iLevel )
					{
						StatusText.text = LocalizationManager.L( "EngineerXrequired", m_xRequirements.PersonnelEngineer.ToString(), "", "", "" );
						TitleImageImage.color = eGfx.Color(0xf15252ff);
					}
					
					if( m_xRequirements.PersonnelHeavyDriver > personnel.m_xTruckDriver.m_iLevel )
					{
						StatusText.text = LocalizationManager.L( "TruckDriverXrequired", m_xRequirements.PersonnelHeavyDriver.ToString(), "", "", "" );
						TitleImageImage.color = eGfx.Color(0xf15252ff);
					}
				}
			}
		}
		
		personnel.m_xUIObject = newObj;
		SetItemState( newObj, EListItemState.Normal, iIndex );
		
		return newObj;
	}

	/// <summary>
	/// Lights Star1 to Star5 below the given transform: the first iStars are white and the rest
	/// grey, so level 3 lights three, levels above 5 light all five, and zero or less lights none.
	/// </summary>
	public void SetupStars(Transform xTransform, int iStars)
	{
		// Stars
		for( int i = 0; i < 5; i++ )
		{
			Image StarImage = xTransform.FindDeepChild<Image>("Star" + (i+1));
			StarImage.color = (iStars > i) ? Color.white : eGfx.Color(0x727272ff);
		}
	}
	
	public override void SetItemState( GameObject xItem, EListItemState eState, int iIndex )
	{
		Image BackgroundImage = xItem.transform.FindDeepChild<Image>("imgBackground");

		if( eState == EListItemState.Selected )
		{		
			// Selected rows are blue, lighter with input focus; other rows stripe grey and white
			// by index parity.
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
