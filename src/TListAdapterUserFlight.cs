/*
 * Supplies a list view with flight rows that the user marks as handled or skipped. GetItemObject
 * fills each row through its references component: agency logo, time, pay and task count, and a
 * departure or arrival line with city and gate. The accept button flips the flight's handled flag
 * and adds it to or removes it from FlightManager's user flight list, kept in time order. It then
 * updates the row's accept and skip icons and calls onRefresh.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

public class TListAdapterUserFlight : TListAdapter
{
	public TListAdapterUserFlight( string sName, List<TFlight> axFlight )
	{
		m_sName = sName;
		m_axFlight = axFlight;
	}
	
	public override void ClickItem( int iIndex )
	{
		// Negative or past-the-end indexes are ignored.
		if( iIndex < 0 || iIndex >= m_axFlight.Count )
			return;
		
		TFlight Flight = m_axFlight[iIndex];
		OnItemClicked( Flight, null as GameObject, iIndex );
	}

	public override int GetItemCount()
	{
		return m_axFlight.Count;
	}

	public override int GetItemHeight(int iIndex)
	{
		return 76;
	}
	
	private void OnItemClicked( TFlight xFlight, GameObject xItem, int iIndex )
	{
		// Only moves the list's active index; this adapter has no selection callback.
		m_xList.ListSetActiveIndex( iIndex, false );
	}

	private void OnItemAccept( TFlight xFlight, GameObject xItem, int iIndex )
	{
        // Each press flips the flag, and the manager's list is then brought in line with it.
        xFlight.m_bUserHandled = !(xFlight.m_bUserHandled);

        if (xFlight.m_bUserHandled)
        {
            // The Contains check stops a flight from being added twice; sorting by m_xTime after
            // each insert keeps the list in time order.
            if (!FlightManager.me.m_axUserFlight.Contains(xFlight))
            {
                FlightManager.me.m_axUserFlight.Add(xFlight);
                FlightManager.me.m_axUserFlight.Sort(delegate (TFlight a, TFlight b) { return a.m_xTime.CompareTo(b.m_xTime); });
            }
        }
        else
        {
            if (FlightManager.me.m_axUserFlight.Contains(xFlight))
            {
                FlightManager.me.m_axUserFlight.Remove(xFlight);
            }
        }

        // xItem is the row captured when the accept button was bound.
        UpdateItemAcceptState(xItem, iIndex);

        // Optional; it is called after every toggle.
        if (onRefresh != null)
            onRefresh();
    }

	static GameObject userFlightPrefab = null;
	
	// List adapter functions
	public override GameObject GetItemObject( int iIndex, GameObject existingItem )
	{
		TFlight flight = m_axFlight[iIndex];
		GameObject newObj = null;
        if( existingItem == null )
		{
			if (userFlightPrefab == null)
			{
				userFlightPrefab = Resources.Load("Menu/Prefabs/UserFlightListItem") as GameObject;
			}
			
			newObj = (GameObject)GameObject.Instantiate(userFlightPrefab);
		}
		else
		{
			newObj = existingItem;
		}

		// Needs ListAdapterUserFlightReferences and a Button on the prefab root; the accept button
		// comes from the references.
		ListAdapterUserFlightReferences References = newObj.GetComponent<ListAdapterUserFlightReferences>();
		Button                          SelectButton = newObj.GetComponent<Button>();
		Button AcceptButton = References.buttonAccept;

        References.imageLogo.sprite = flight.m_xAgency.Logo;
        // 24-hour time, for example 14:05.
        References.textTime.text = flight.m_xTime.ToString("HH:mm");
        string TextFlightgWorkFormat = LocalizationManager.L("FlightInfoWorkFormat");
        // Argument 0 is the pay truncated to int and formatted as currency, 1 is the task count.
        References.textWorkInfo.text = string.Format(TextFlightgWorkFormat,
            eMath.NumToCurrency((int)flight.m_fPay),
            flight.m_axTask.Count.ToString()
            );



        string TextFlightInfoFormat;
        if (flight.m_eDirection == EFlightDirection.Departure)
        {
            TextFlightInfoFormat = LocalizationManager.L("FlightInfoDepartFormat");
        }
        else
        {
            TextFlightInfoFormat = LocalizationManager.L("FlightInfoArriveFormat");
        }

        // TrimEnd(null) removes trailing white space.
        string TextFlightInfoCity = flight.m_sCity.TrimEnd(null);

        // Argument 0 is the flight name, 1 the city, 2 the gate object's name.
        References.textFlightInfo.text = string.Format(TextFlightInfoFormat,
            flight.m_sName,
            TextFlightInfoCity,
            flight.m_xGateSetup.m_xGate.transform.name);


		// Both buttons are cleared before rebinding so a reused row keeps a single handler each.
		SelectButton.onClick.RemoveAllListeners();
		SelectButton.onClick.AddListener( delegate { OnItemClicked( m_axFlight[iIndex], newObj, iIndex ); });
 
		AcceptButton.onClick.RemoveAllListeners();
		AcceptButton.onClick.AddListener( delegate { OnItemAccept( m_axFlight[iIndex], newObj, iIndex ); });

        // State and icons are set on every build, before the row is activated.
        SetItemState( newObj, EListItemState.Normal, iIndex );
        UpdateItemAcceptState(newObj, iIndex);
		// Activate the GameObject
		newObj.SetActive( true );
		
		return newObj;
	}

    /// <summary>
    /// Shows exactly one icon: accept when the flight is user-handled, skip otherwise.
    /// </summary>
    public void UpdateItemAcceptState(GameObject xItem, int iIndex)
    {
        Image AcceptImage = xItem.transform.FindDeepChild<Image>("imgAccept");
        Image SkipImage = xItem.transform.FindDeepChild<Image>("imgSkip");
        AcceptImage.enabled = m_axFlight[iIndex].m_bUserHandled;
        SkipImage.enabled = !m_axFlight[iIndex].m_bUserHandled;
    }
	
	public override void SetItemState( GameObject xItem, EListItemState eState, int iIndex )
	{
        ListAdapterUserFlightReferences References = xItem.GetComponent<ListAdapterUserFlightReferences>();
		Image BackgroundImage = References.imageBackground;

		if( eState == EListItemState.Selected )
		{		
			BackgroundImage.color = eGfx.Color( m_xList.HasInputFocus() ? 0x77a5c8ff : 0x5585a8ff );
			// A selected row also moves UI selection to its accept button, which is found by name.
			Button AcceptButton = xItem.transform.FindDeepChild<Button>("btnAccept");
			AcceptButton.Select();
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

    /// <summary>
    /// Called after each accept toggle when set.
    /// </summary>
    public Action onRefresh;

    /// <summary>
    /// The flights shown; row indexes follow this list's order.
    /// </summary>
    List<TFlight> m_axFlight;
}
