/*
 * Fills a TList with flight rows built from a prefab that is loaded once from Resources and cached
 * in a static field. SetupItem writes the logo, time, status and destination into a row through
 * ListAdapterFlightReferences, and it also supports a gate window layout. Clicking a row selects
 * it in the list and switches to that flight's gate camera, but only when both tutorials allow it.
 * Rows alternate between white and light gray, and the selected row's color depends on whether the
 * list has input focus.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using TMPro;

public class TListAdapterFlight : TListAdapter
{
	/// <summary>
	/// Stores the caller's list itself, so the count and click lookups follow later changes to it.
	/// </summary>
	private List<TFlight> m_axFlight;
	
	public TListAdapterFlight( string sName, List<TFlight> axFlight )
	{
		m_sName = sName;
		m_axFlight = axFlight;
	}
	
	public override void ClickItem(int iIndex)
	{
		if( (iIndex < 0) || (iIndex >= m_axFlight.Count) )
		{
			return;
		}
		TFlight xFlight = m_axFlight[iIndex];
		OnItemClicked(xFlight, null, iIndex);
	}
	
	public override int GetItemCount()
	{
		return m_axFlight.Count;
	}
	
	public override int GetItemHeight( int iIndex )
	{
		// Every row is 76 high, which fits TList's scrolling, since that uses row 0's height for
		// all rows.
		return 76;
	}

	private void OnItemClicked(TFlight xFlight, GameObject xItem, int iIndex)
	{
		var tutorialManager = TutorialManager.GetTutorial<ControlsTutorial>();
		// If either tutorial check fails, the click neither selects the row nor moves the camera.
		if (tutorialManager.ControlsEnabled() && TutorialManager.GetTutorial<TasksTutorial>().GateControlsAvailable())
		{
			m_xList.ListSetActiveIndex(iIndex);
			MainGame.me.ActivateGateCamera(xFlight, null);
		}
	}

	static GameObject flightListItemPrefab = null;

	public static void SetupItem(GameObject xNewObj, TFlight xFlight, bool isGateWindow)
	{
		ListAdapterFlightReferences references = xNewObj.GetComponent<ListAdapterFlightReferences>();

		references.imageLogo.sprite = xFlight.m_xAgency.Logo;
		references.textTime.text = xFlight.m_xTime.ToString("HH:mm");
		references.textStatus.text = LocalizationManager.L(xFlight.m_eFlightStatus);

		string sTemplate;
		if (xFlight.m_eDirection == EFlightDirection.Departure)
		{
			sTemplate = LocalizationManager.L("FlightInfoDepartFormatShort");
		}
		else
		{
			sTemplate = LocalizationManager.L("FlightInfoArriveFormatShort");
		}
		// Trailing whitespace is trimmed from the city before it fills {1} in the template.
		string sComma = xFlight.m_sCity.TrimEnd();
		references.textFlightInfo.text = string.Format(sTemplate, xFlight.m_sName, sComma);

		// Gate window rows show the plane, load and task count and hide the gate. List rows show
		// the gate name and hide the other three fields.
		if (isGateWindow)
		{
			references.textGate.gameObject.SetActive(false);
			references.textPlaneName.text = LocalizationManager.L(xFlight.m_xPlane.Name);

			switch (xFlight.m_eType)
			{
				case EFlightType.Passengers:
					// Passenger flights show the passenger count, cargo and military flights show
					// the localized type, and any other type leaves the text unchanged.
					references.textInfo.text = LocalizationManager.L("VarPassengers", xFlight.m_iPassengers.ToString(), string.Empty, string.Empty, string.Empty);
					break;
				case EFlightType.Cargo:
					references.textInfo.text = LocalizationManager.L((Enum)xFlight.m_eType);
					break;
				case EFlightType.Military:	
					references.textInfo.text = LocalizationManager.L((Enum)xFlight.m_eType);
					break;
			}

			references.textTasks.text = LocalizationManager.L("XofYtasks", xFlight.m_iTaskDone.ToString(), xFlight.m_iTaskTotal.ToString(), string.Empty, string.Empty);
		}
		else
		{
			references.textGate.text = LocalizationManager.L("Gate.Label") + " " + xFlight.m_xGateSetup.m_xGate.transform.name;
			references.textPlaneName.gameObject.SetActive(false);
			references.textInfo.gameObject.SetActive(false);
			references.textTasks.gameObject.SetActive(false);
		}

		
		// All four task icons, imgTaskInfo0 to imgTaskInfo3, are hidden.
		for (int i = 0; i < 4; i++)
		{
			Image xImage = xNewObj.transform.FindDeepChild<Image>("imgTaskInfo" + i);
			xImage.gameObject.SetActive(false);
        }
	}

	public override GameObject GetItemObject(int iIndex, GameObject existingItem)
	{
		GameObject xNewObj;
		TFlight xFlight = m_axFlight[iIndex];
		if (existingItem == null)
		{
			if (flightListItemPrefab == null)
			{
				flightListItemPrefab = Resources.Load("Menu/Prefabs/FlightListItem") as GameObject;
			}
			xNewObj = UnityEngine.Object.Instantiate(flightListItemPrefab) as GameObject;
		}
		else
		{
			xNewObj = existingItem;
		}

		// Reactivated because TList hides pooled objects it did not reuse.
		xNewObj.SetActive(true);
		SetupItem(xNewObj, xFlight, false);

        Button xButton = xNewObj.GetComponent<Button>();
		// Clears listeners left from any earlier use of a pooled row. The new closure reads
		// m_axFlight[iIndex] at click time.
		xButton.onClick.RemoveAllListeners();
		xButton.onClick.AddListener(() => {
			OnItemClicked(m_axFlight[iIndex], xNewObj, iIndex);
		});
		
		SetItemState(xNewObj, EListItemState.Normal, iIndex);
		
		return xNewObj;
	}
	
	public override void SetItemState( GameObject xItem, EListItemState eState, int iIndex )
	{
		Image xBackground = xItem.transform.FindDeepChild<Image>("imgBackground");
		if( eState != EListItemState.Selected )
		{
			// Odd rows are light gray and even rows are white.
			if( (iIndex & 1) > 0 )
			{
				xBackground.color = new Color(0.8f,0.8f,0.8f);
			}
			else
			{
				xBackground.color = Color.white;
			}
			return;
		}
		
		xBackground.color = eGfx.Color(m_xList.HasInputFocus() ? 0x77A5C8FF : 0x5585A8FF);
	}

	public int GetFlightIndex(TFlight flight)
	{
		if ( m_axFlight != null && m_axFlight.Contains(flight) )
		{
			return m_axFlight.IndexOf(flight);
		}
		return -1;
	}
}
