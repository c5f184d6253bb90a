/*
 * Turns a list of flights into compact rows for a generic list control. GetItemObject builds a row
 * from a prefab loaded from Resources, or takes a recycled row. It binds the row fully through
 * UpdateItemObject, rewires the click handler and sets the background through SetItemState. Later
 * refreshes call UpdateItemObject without the initialize flag. Those refreshes skip flights whose
 * change flag is clear, except flights handled by the user, whose task badges depend on the
 * current time. A row click selects it and moves the camera to the flight's gate, but only when
 * both tutorials allow it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

// Class

public class TListAdapterFlightShort : TListAdapter
{
  /// <summary>
  /// The list passed to the constructor is held by reference, so indexes given to the methods must
  /// be valid for it at call time.
  /// </summary>
  public List<TFlight> m_axFlight;

  /// <summary>
  /// Loaded on the first new row and then shared by every instance of this adapter.
  /// </summary>
  private static GameObject ListItemObjectPrefab = null;

  public TListAdapterFlightShort (string sName, List<TFlight> axFlight)
  {
    m_sName = sName;
    m_axFlight = axFlight;
  }

  public override int GetItemCount ()
  {
    return m_axFlight.Count;
  }

  public override int GetItemHeight (int iIndex)
  {
		// Every row has the same height, whatever its index.
		return 32;
	}

	private void OnItemClicked (TFlight xFlight, GameObject xItem, int iIndex)
  {
		// Clicks do nothing until controls are enabled and gate controls are available. Selecting
		// the row without notifying comes before the camera switch.
		if (TutorialManager.GetTutorial<ControlsTutorial>().ControlsEnabled() && TutorialManager.GetTutorial<TasksTutorial>().GateControlsAvailable())
    {
			m_xList.ListSetActiveIndex (iIndex, false);
      MainGame.me.ActivateGateCamera(xFlight, null);			
		}
	}

 	public override void UpdateItemObject (GameObject xNewObj, int iIndex, bool bInitialize=false)
  {
		// Used below and by the change-flag check.
		TFlight xFlight = m_axFlight[iIndex];
		
	  	// Don't update if nothing changed; user flights always update, their badges follow the clock
	  	if (!bInitialize && !xFlight.m_xChanged.isChanged && !xFlight.m_bUserHandled) return;
	  	
	  	// The flag is cleared here, so later refreshes skip this row (unless it is a user flight)
	  	// until the flight is marked changed again. Initial binds ignore the flag.
	  	xFlight.m_xChanged.Reset();
	  	
		  // configure the node
		  ListAdapterFlightShortReferences refs = xNewObj.GetComponent<ListAdapterFlightShortReferences>();
			refs.ImageTitle.sprite = xFlight.m_xAgency.Logo;
      // Arrivals and departures get different direction icons taken from the flight list form.
      if (xFlight.m_eDirection == EFlightDirection.Arrival)
      {
     		refs.ImageFlight.sprite = FormManager.me.formFlightList.ImageFlightArrival;
			}
			else
      {
     		refs.ImageFlight.sprite = FormManager.me.formFlightList.ImageFlightDeparture;
			}
			refs.TextFlightName.text = xFlight.m_sName;
			// 24-hour clock, e.g. 07:05.
			refs.TextTime.text = xFlight.m_xTime.ToString("HH:mm");
			refs.TextCity.text = xFlight.m_sCity;
			// The gate label is the name of the gate object's transform.
			refs.TextGate.text = xFlight.m_xGateSetup.m_xGate.transform.name;
			refs.TextStatus.text = LocalizationManager.L(xFlight.m_eFlightStatus);

      // Only user-handled flights show task badges; other rows hide all four slots.
      if (xFlight.m_bUserHandled)
      {
        // Check and display a colored flag for active tasks
        int[] aiPriority = new int[4];

        // Counts active tasks per time status into slots 0 to 3 (Prepare, Start, Late, VeryLate).
        // Any other status is not counted.
        foreach (TFlightTask xTask in xFlight.m_axTask)
        {
          if (xTask.m_bActive)
          {
            EFlightTaskTimeStatus eTimeStatus = xTask.GetTimeStatus();
              
            switch (eTimeStatus)
            {
              case EFlightTaskTimeStatus.Prepare:     aiPriority[0]++;    break;
              case EFlightTaskTimeStatus.Start:       aiPriority[1]++;      break;
              case EFlightTaskTimeStatus.Late:        aiPriority[2]++;       break;
              case EFlightTaskTimeStatus.VeryLate:    aiPriority[3]++;   break;
            }
          }
        }
        
        // Shown badges are packed to the left. Counts {2,0,1,0} fill slot 0 with the Prepare
        // colour and "2" and slot 1 with the Late colour and "1", and hide slots 2 and 3.
        int iPos = 0;

        for (int i=0; i < 4; i++)
        {
          if (aiPriority[i] == 0) continue;
          
          Image xImage = refs.ImageTaskInfo[iPos];
          xImage.gameObject.SetActive(true);
          // The colour is looked up by the status whose numeric value is the slot index plus one.
          xImage.color = TFlightTask.GetColor((EFlightTaskTimeStatus)(1 + i), true);
          
          TMPro.TextMeshProUGUI xText = xImage.GetComponentInChildren<TMPro.TextMeshProUGUI>();
          xText.text = aiPriority[i].ToString();
          
          iPos++;
        }
        
        // Hides the leftover slots, so a recycled row does not keep badges from the flight it
        // showed before.
        for (int i= iPos; i < 4; i++)
        {
          Image xImage = refs.ImageTaskInfo[i];
          xImage.gameObject.SetActive(false);
        }
      }
      else
      {
        for (int i = 0; i < 4; i++)
        {
          Image xImage = refs.ImageTaskInfo[i];
          xImage.gameObject.SetActive(false);
        }
      }
   	}

  /// <summary>
  /// Returns the row for iIndex, either newly instantiated or the recycled existingItem rebound to
  /// this flight.
  /// </summary>
  public override GameObject GetItemObject (int iIndex, GameObject existingItem)
  {
    GameObject xNewObj;

    TFlight xFlight = m_axFlight[iIndex];

    // Should we use the existing node object for a new index (recycling)?
    if (existingItem == null)
    {
      // No, instanciate a new node object
      if (ListItemObjectPrefab == null) ListItemObjectPrefab = Resources.Load ("Menu/Prefabs/ShortFlightListItem") as GameObject;
      xNewObj = GameObject.Instantiate (ListItemObjectPrefab) as GameObject;
    }
    else
    {
      // Yes, use the old node and rebind the values to it
      xNewObj = existingItem;
    }

    // Makes sure the row is visible, whether it is new or reused.
    xNewObj.SetActive(true);
    
    // bInitialize forces a full bind that ignores the change flag, because a reused row may still
    // show another flight.
    UpdateItemObject (xNewObj, iIndex, true);
    
    UnityEngine.UI.Button xButton = xNewObj.GetComponent<UnityEngine.UI.Button>();
    // Clearing first stops a recycled row from also firing the handler it got for its earlier
    // index.
    xButton.onClick.RemoveAllListeners();
    xButton.onClick.AddListener(() =>
    {
      // The flight is read from the list when the click happens, so the handler gets whichever
      // flight is at that index then.
      OnItemClicked (m_axFlight[iIndex], xNewObj, iIndex);
    });	    

    SetItemState (xNewObj, EListItemState.Normal, iIndex);
    
    return xNewObj;
  }
  
  /// <summary>
  /// Selected rows are light blue. Otherwise, user-handled flights are green once their tasks are
  /// completed and dark blue before that. Other flights alternate by index, grey for odd and black
  /// for even: index 3 is grey, index 4 is black.
  /// </summary>
  public override void SetItemState (GameObject xItem, EListItemState eState, int iIndex)
  {
    UnityEngine.UI.Image xImage = xItem.GetComponent<UnityEngine.UI.Image>();
    
    if (eState == EListItemState.Selected)
    {
      xImage.color = eGfx.Color (0x77A5C8FF);
    }
    else
    {
      if (m_axFlight[iIndex].m_bUserHandled)
      {
        if (m_axFlight[iIndex].m_bTasksCompleted)
            xImage.color = eGfx.Color (0x0B4700FF);     // Green (completed)
        else
            xImage.color = eGfx.Color (0x072181FF);     // Darkblue
      }
      else
      {
        if ((iIndex & 1) > 0)
            xImage.color = new Color (0.2f, 0.2f, 0.2f);      // Grey
        else
            xImage.color = Color.black;                       // Black
      }
    }
  }
  
}
