/*
 * Turns a list of flight tasks into task rows with status text, timing, progress and up to five
 * action buttons. GetItemObject creates or reuses a row from the TaskListItem prefab, records the
 * row on its task and binds it fully. The instance UpdateItemObject runs a non-initial refresh
 * only while the task's active subtask is performing work. It then hands off to the static
 * overload, which takes the active button and callbacks as parameters. The static overload finds
 * every element by child name, then sets colours, flags, the task icon, the visible buttons, the
 * bitmask of visible buttons on the task, and the texts. Action buttons report to OnVehicleClicked
 * with codes 0 to 4; a row click reports -1.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

// Class

public class TListAdapterFlightTask : TListAdapter
{
 	/// <summary>
 	/// Held by reference; indexes refer to this list as it is at call time.
 	/// </summary>
 	private List<TFlightTask>  m_axTask = null;
 	
 	/// <summary>
 	/// Gets the task, row, index and an action code: -1 row click, 0 vehicle, 1 drive, 2 operate, 3
 	/// cancel, 4 buy. While it is null the static binder hides all action buttons.
 	/// </summary>
 	public EventListAdapterVehicleClicked OnVehicleClicked = null;

  // Vars
  
  static private Dictionary<ETaskType,Texture2D> m_dxxTaskTexture = new Dictionary<ETaskType, Texture2D>();
  
  /// <summary>
  /// Loaded on the first new row and shared by every instance.
  /// </summary>
  private static GameObject flightTaskItemPrefab = null;

  // Methods
  
 	public TListAdapterFlightTask (List<TFlightTask> axTask)
 	{
 	  m_axTask = axTask;
 	}
 	
 	public override int GetItemCount ()
  {
    return m_axTask.Count;
  }
  
 	public override int GetItemHeight (int iIndex)
  {
		// Fixed height for every task row.
		return 70;
	}

	/// <summary>
	/// Selects the row, hides the personnel properties form, and moves the camera to the assigned
	/// vehicle if there is one. It then forwards the click with code -1.
	/// </summary>
	private void OnItemClicked (TFlightTask xTask, GameObject xItem, int iIndex)
  {
		m_xList.ListSetActiveIndex (iIndex, false);
		FormManager.me.formPersonnelProperties.Hide ();

		if (xTask.m_xVehicle != null)
		  MainGame.me.ActivateBestVehicleCamera (xTask.m_xVehicle.m_xGameVehicle, xTask.m_xVehicle.m_xGameVehicle.m_eCameraMode);

		if (OnVehicleClicked != null)
		  OnVehicleClicked (xTask, xItem, iIndex, -1);
	}
	
 	public override void UpdateItemObject (GameObject xObject, int iIndex, bool bInitialize=false)
   {
   	TFlightTask xTask = m_axTask[iIndex];
	  
 	  // A non-initial refresh leaves the row as it was unless an active subtask exists and is
 	  // performing its task.
 	  if (!bInitialize)
 	  {
      TTask xActiveTask = xTask.GetActiveTask ();
      
      if ((xActiveTask == null) || (xActiveTask.m_eStatus != ETaskStatus.PerformingTask))
        return;
    }

    // Passes the list's active button so it keeps its selection highlight, and wraps the private
    // click method as the row callback.
    UpdateItemObject (xObject, xTask, iIndex, bInitialize, m_xList.m_xActiveButton, new EventListAdapterVehicleItemClicked (OnItemClicked), OnVehicleClicked);
   }
   
  /// <summary>
  /// Expects the row to contain children with the names looked up below. Every call rebinds every
  /// element and listener from the task's current state.
  /// </summary>
  public static void UpdateItemObject (GameObject xObject, TFlightTask xTask, int iIndex, bool bInitialize=false, UnityEngine.UI.Button activeButton=null, EventListAdapterVehicleItemClicked OnItemClicked=null, EventListAdapterVehicleClicked OnVehicleClicked=null)
  {
   	Image    	xTaskTypeImage = xObject.transform.FindDeepChild<Image> ("imgTitleImage");  
   	Image    	xBackgroundImage = xObject.transform.FindDeepChild<Image> ("imgTaskInfo");
   	TMPro.TextMeshProUGUI 	xTaskNameText = xObject.transform.FindDeepChild<TMPro.TextMeshProUGUI> ("textTaskName");
   	TMPro.TextMeshProUGUI 	xPersonnelText = xObject.transform.FindDeepChild<TMPro.TextMeshProUGUI> ("textPersonnel");
   	TMPro.TextMeshProUGUI	xVehicleText = xObject.transform.FindDeepChild<TMPro.TextMeshProUGUI> ("textVehicle");
   	TMPro.TextMeshProUGUI   xTimeText = xObject.transform.FindDeepChild<TMPro.TextMeshProUGUI> ("textTime");
   	TMPro.TextMeshProUGUI   xTimeDeltaText = xObject.transform.FindDeepChild<TMPro.TextMeshProUGUI> ("textTimeDelta");
   	TMPro.TextMeshProUGUI   xStatusText = xObject.transform.FindDeepChild<TMPro.TextMeshProUGUI> ("textStatus");
    TMPro.TextMeshProUGUI   xProgressText = xObject.transform.FindDeepChild<TMPro.TextMeshProUGUI> ("textProgress");
    Button                  xButton = xObject.GetComponent<Button>();
    Button                  xButtonVehicle = xObject.transform.FindDeepChild<Button> ("btnVehicle");
    Button                  xButtonDrive = xObject.transform.FindDeepChild<Button> ("btnDrive");
    Button                  xButtonOperate = xObject.transform.FindDeepChild<Button> ("btnOperate");
    Button                  xButtonCancel = xObject.transform.FindDeepChild<Button> ("btnCancel");
    Button                  xButtonBuy = xObject.transform.FindDeepChild<Button> ("btnBuy");

    // The background tint follows the task's time status.
    xBackgroundImage.color = TFlightTask.GetColor (xTask.GetTimeStatus (), true);

    Image optionalFlag = xObject.transform.FindDeepChild<Image> ("imgOptional");
    Image secondaryFlag = xObject.transform.FindDeepChild<Image> ("imgSecondary");

    optionalFlag.gameObject.SetActive (xTask.m_xArea.OptionalTask);
    secondaryFlag.gameObject.SetActive (xTask.m_xArea.SecondaryTask);

    // Clears the selected look on each action button except the list's active one, so stale
    // highlights on reused rows go away.
    DeselectButton (xButtonVehicle, activeButton);
    DeselectButton (xButtonDrive, activeButton);
    DeselectButton (xButtonOperate, activeButton);
    DeselectButton (xButtonCancel, activeButton);
    DeselectButton (xButtonBuy, activeButton);

		// A task counts as active when it is active, working or has an active subtask index above
		// zero, and is neither canceled nor completed.
		bool bActive = (xTask.m_bActive || xTask.m_bWorking || (xTask.m_iActiveTask > 0)) && !xTask.m_bCanceled && !xTask.m_bCompleted;
		Texture2D xIcon = null;
		
		// Icons are cached per task type after the first vehicle lookup. A null icon is not
		// cached, so that type is looked up again on every bind.
		if (m_dxxTaskTexture.ContainsKey (xTask.m_xArea.Task))
		{
		  xIcon = m_dxxTaskTexture[xTask.m_xArea.Task];
		}
		else
		{
			Vehicle xVehicle = VehicleManager.me.VehicleFind (xTask.m_xArea.Task);
			
			if (xVehicle != null)
			{
				xIcon = xVehicle.Icon;
				if (xIcon != null) m_dxxTaskTexture.Add (xTask.m_xArea.Task, xIcon);
			}
		}
		
		// When no icon is found, the title image is left unchanged.
		if (xIcon != null)
		{
      eGfx.SetImage (xTaskTypeImage, xIcon);
    }

		// A vehicle counts only for active tasks. Sky bridge tasks of user-handled flights count
		// as having one even without an assigned vehicle.
		bool bVehicle = (xTask.m_xVehicle != null) && bActive;

    bool bSkybridge = (xTask.m_xArea.Task == ETaskType.SkyBridge);

    if (bSkybridge && xTask.m_xFlight.m_bUserHandled && bActive)
    {
      bVehicle = true;
    }

    // A full white tint marks a usable vehicle; otherwise the icon is greyed and half transparent.
    xTaskTypeImage.color = bVehicle ? Color.white : eGfx.Color (0x80808080);

    xButton.onClick.RemoveAllListeners ();
    xButton.onClick.AddListener(() =>
      {
        OnItemClicked (xTask, xObject, iIndex);
      });	    

		// In this branch m_iListButtons is not written, so it keeps its last value.
		if ((OnVehicleClicked == null) || !bActive)
		{
		  xButtonVehicle.gameObject.SetActive (false);		
		  xButtonDrive.gameObject.SetActive (false);		
		  xButtonOperate.gameObject.SetActive (false);
		  xButtonCancel.gameObject.SetActive (false);
		  xButtonBuy.gameObject.SetActive (false);		  
		}
		else
		{
  		// m_iListButtons is rebuilt as a bitmask: 1 jump, 2 drive, 4 operate, 8 cancel, 16 buy.
  		// The assignment here resets it and the later steps OR into it. Example: an active,
  		// unstarted player task with a vehicle whose drive phase is active gives 1 | 2 | 16 = 19.
  		bool bJump = !bSkybridge && (!xTask.m_bAI) && !xTask.m_bStarted;
      xTask.m_iListButtons = bJump ? 1 : 0;
      xButtonVehicle.gameObject.SetActive (bJump);
      xButtonVehicle.onClick.RemoveAllListeners ();
      xButtonVehicle.onClick.AddListener(() =>
        {
          if (OnVehicleClicked != null) OnVehicleClicked (xTask, xObject, iIndex, 0);
        });
        
      bool bDrive = false;
      
      if (xTask.m_xArea.m_xTaskWork != null) bDrive = xTask.m_xArea.m_xTaskWork.isActiveDrive ();

  		// Driving needs a player-controlled task with a usable vehicle that is either flagged
  		// active or in an active drive phase.
  		bool bCanDrive = (!xTask.m_bAI && bVehicle && (xTask.m_bActive || bDrive));
  		xTask.m_iListButtons |= bCanDrive ? 2 : 0;
  		xButtonDrive.gameObject.SetActive (bCanDrive);
      xButtonDrive.onClick.RemoveAllListeners ();
      xButtonDrive.onClick.AddListener(() =>
        {
          if (OnVehicleClicked != null) OnVehicleClicked (xTask, xObject, iIndex, 1);
        });
        
      bool bOperate = false;
      
      if (xTask.m_xArea.m_xTaskWork != null) bOperate = xTask.m_xArea.m_xTaskWork.isActiveOperate ();
        
  		// Operating additionally needs the task work to report an active operate phase.
  		bool bCanOperate = (!xTask.m_bAI && bVehicle && bOperate);
  		xTask.m_iListButtons |= bCanOperate ? 4 : 0;
  		xButtonOperate.gameObject.SetActive (bCanOperate);
      xButtonOperate.onClick.RemoveAllListeners ();
      xButtonOperate.onClick.AddListener(() =>
        {
          if (OnVehicleClicked != null) OnVehicleClicked (xTask, xObject, iIndex, 2);
        });
        
  		// Cancel only applies to optional or secondary player tasks that have no vehicle assigned.
  		bool bCancel = (!xTask.m_bAI && (xTask.m_xVehicle == null) && (xTask.m_xArea.OptionalTask || xTask.m_xArea.SecondaryTask));
  		xTask.m_iListButtons |= bCancel ? 8 : 0;
  		xButtonCancel.gameObject.SetActive (bCancel);
      xButtonCancel.onClick.RemoveAllListeners ();
      xButtonCancel.onClick.AddListener(() =>
        {
          if (OnVehicleClicked != null) OnVehicleClicked (xTask, xObject, iIndex, 3);
        });
        
  		// Buy is only offered when cancel is not, so the two never show together.
  		bool bBuy = (!xTask.m_bAI && !xTask.m_bCompleted && !bCancel);
  		xTask.m_iListButtons |= bBuy ? 16 : 0;
  		xButtonBuy.gameObject.SetActive (bBuy);
      xButtonBuy.onClick.RemoveAllListeners ();
      xButtonBuy.onClick.AddListener(() =>
        {
          if (OnVehicleClicked != null) OnVehicleClicked (xTask, xObject, iIndex, 4);
        });
		}

    // Shows the active area's work name while working and the task type name otherwise. The name
    // stays empty when there is no active area or the task is inactive.
    if ((xTask.GetActiveArea () != null) && bActive)
    { 
      if (xTask.m_bWorking)
      {
        xTaskNameText.text = LocalizationManager.L(xTask.GetActiveArea ().WorkName);
      }
      else
      {
        xTaskNameText.text = LocalizationManager.L(xTask.m_xArea.Task);
      }
    }
	 	else
	 	{
		  xTaskNameText.text = string.Empty;
	 	}

    // Cleared first so a reused row never keeps the previous task's driver or plate.
    xPersonnelText.text = string.Empty;
    xVehicleText.text = string.Empty;

    if ((xTask.m_xVehicle != null) && bActive)
    {
      // Trimmed, so padded plates do not shift the label.
      xVehicleText.text = xTask.m_xVehicle.m_xGameVehicle.m_sLicensePlate.Trim();
      
      if (xTask.m_xVehicle.m_xGameVehicle.m_xPersonnelDriver != null)
        xPersonnelText.text = xTask.m_xVehicle.m_xGameVehicle.m_xPersonnelDriver.m_sName;
    }
    
    EFlightTaskTimeStatus ePriority = xTask.GetTimeStatus();

    xProgressText.text = string.Empty;

    // There are three layouts, chosen by ordered comparisons of the time status. An active task in
    // Prepare or at Completed or later shows the flight ETA. An inactive task shows the status
    // text, except in Prepare. An active task in any other status shows progress and timing.
    if (bActive && ((ePriority == EFlightTaskTimeStatus.Prepare) || (ePriority >= EFlightTaskTimeStatus.Completed)))
    { 
      xStatusText.gameObject.SetActive (false);

      xTimeText.text = LocalizationManager.L("EtaReadout", xTask.m_xFlight.m_xTime.ToString("HH:mm"));
 	 	  xTimeDeltaText.text = string.Empty;
 	 	}
    else if ((ePriority >= EFlightTaskTimeStatus.Completed) || !bActive)
    {
      if (ePriority == EFlightTaskTimeStatus.Prepare)
      {
        xStatusText.gameObject.SetActive (false);
      }
      else
      {
        xStatusText.gameObject.SetActive (true);
        xStatusText.text = LocalizationManager.L(ePriority);
      }

      xTimeText.text = string.Empty;
      xTimeDeltaText.text = string.Empty;
    }
    else
    { 
      xStatusText.gameObject.SetActive (false);
          	
      // Both names refer to the same active subtask.
      TTask xTimeTask = xTask.GetActiveTask();
      TTask xActiveTask = xTimeTask;
      
      // Notes which area's task it is waiting for when it is ready to perform and depends on
      // another area's work.
      if ((xTimeTask.m_eStatus == ETaskStatus.ReadyToPerformTask) && (xTask.m_xArea.WorkDependendArea != null))
        xProgressText.text = xProgressText.text + " " + LocalizationManager.L("WaitingForReadout", LocalizationManager.L(xTask.m_xArea.WorkDependendArea.Task));
        
      // Progress reported by the task work takes precedence over the subtask status text.
      if ((xTask.m_xArea.m_xTaskWork != null) && xTask.m_xArea.m_xTaskWork.isActive ())
      {
        float fPercent = xTask.m_xArea.m_xTaskWork.GetWorkProgress ();
        string sWork = xTask.m_xArea.m_xTaskWork.GetWorkName ();

        // The percentage is truncated, so 42.7 shows as "(42%)". A negative value shows the work
        // name alone.
        if (fPercent >= 0) xProgressText.text = xProgressText.text + sWork + " (" + (int)fPercent + "%)"; else xProgressText.text = xProgressText.text + sWork;
      }
      else
      {
        switch (xActiveTask.m_eStatus)
        { 
          case ETaskStatus.PerformingTask:
            switch (xActiveTask.m_xArea.GetArea().WorkType)
            {
              // For example, a task time of 30 and a duration of 120 give "(25%)".
              case EAreaWorkType.TimeBased:               xProgressText.text = xProgressText.text + " (" + (int)(xActiveTask.m_fTaskTime * 100f / xActiveTask.m_fTaskDuration) + "%)"; break;
              case EAreaWorkType.UntilDependencyAreaDone: xProgressText.text = xProgressText.text + " " + LocalizationManager.L("UntilXisParked", LocalizationManager.L(xTask.m_xArea.DependendArea.Task)); break;
              case EAreaWorkType.UntilPlaneParked:        xProgressText.text = xProgressText.text + " " + LocalizationManager.L("(until plane is parked)"); break;
            }
            
            break;
          case ETaskStatus.AIDrivingToTaskEnter:
          case ETaskStatus.AIDrivingToTaskPark:
            xProgressText.text = xProgressText.text + " " + LocalizationManager.L("driving_to_task");
            break;

          case ETaskStatus.AIReverseToAreaExit:
          case ETaskStatus.AIDrivingToGaragePark:
            xProgressText.text = xProgressText.text + " " + LocalizationManager.L("driving_from_task");
            break;
        }
      }
      
      // With a time set, the start time is shown with a delta. A negative start counts down to the
      // start, a negative end counts down to the end, and otherwise the task is overdue. Example:
      // a start of -5 gives "5" to the start text; a start of 3 with an end of -10 gives "10"
      // left; a start of 20 with an end of 4 gives "4" overdue.
      if (xTask.m_bTimeSet)
      {
        int iStartSecond = (int)xTask.GetStartTime ();
        int iEndSecond = (int)xTask.GetEndTime ();
       	xTimeText.text = xTask.m_xTimeStart.ToString("HH:mm");

    		if (iStartSecond < 0)
         	xTimeDeltaText.text = LocalizationManager.L("XstartInYMin", ((-iStartSecond).ToString()));
         	else if (iEndSecond < 0)
         	xTimeDeltaText.text = LocalizationManager.L("XleftInYMin", ((-iEndSecond).ToString()));
       	else
         	xTimeDeltaText.text = LocalizationManager.L("XoverdueInYMin", iEndSecond.ToString());
   		}
 	 		else
        {
          // Without a set time, the row falls back to the flight's ETA.
          xTimeText.text = LocalizationManager.L("EtaReadout", xTask.m_xFlight.m_xTime.ToString("HH:mm"));
 	 	  xTimeDeltaText.text = string.Empty;
 	 	}
    }
  }

  /// <summary>
  /// Skips null buttons, the active button, and buttons without a ButtonSelected component.
  /// </summary>
  static void DeselectButton (UnityEngine.UI.Button button, UnityEngine.UI.Button activeButton)
  {
    if ((button != activeButton) && (button != null))
    {
      ButtonSelected xMask = button.GetComponent<ButtonSelected>();

      if (xMask != null) xMask.Deselect ();
    }
  }
 	
	public override GameObject GetItemObject (int iIndex, GameObject existingItem)
  {
    GameObject xNewObj;
    TFlightTask xTask = m_axTask[iIndex];
    
    // Should we use the existing nodeObject object for a new index (recycling)?
    if (existingItem == null)
   	{
      // No, instanciate a new nodeObject object
      if (flightTaskItemPrefab == null) flightTaskItemPrefab = Resources.Load ("Menu/Prefabs/TaskListItem") as GameObject;
      xNewObj = GameObject.Instantiate (flightTaskItemPrefab) as GameObject;
    }
    else
    {
      // Yes, use the old nodeObject and rebind the values to it
      xNewObj = existingItem;
    }

    xNewObj.SetActive (true);

    // Records the row on the task, so code holding the task can reach its row.
    xTask.m_xUIObject = xNewObj;
    
    // The initial bind skips the performing-task filter of non-initial refreshes.
    UpdateItemObject (xNewObj, iIndex, true);

    SetItemState (xNewObj, EListItemState.Normal, iIndex);
    
    return xNewObj;
  }
  
  /// <summary>
  /// Colours the imgBackground child. The check uses the task's m_bActive flag alone, not the wider
  /// active test of the binder. Inactive tasks use blue tints and active ones use white or grey,
  /// both alternating by index. Selection uses blue for inactive tasks and light blue for active
  /// ones.
  /// </summary>
  public override void SetItemState (GameObject xItem, EListItemState eState, int iIndex)
  {
    Image xImage = xItem.transform.FindDeepChild<Image> ("imgBackground");
  
    TFlightTask xTask = m_axTask[iIndex];
    
    if (eState == EListItemState.Selected)
    {
      if (!xTask.m_bActive)
      {
        xImage.color = new Color (0.3f, 0.3f, 0.6f);   // Blue
      }
      else
      {
        xImage.color = eGfx.Color (0x77A5C8FF);        // Light blue
      }
    }
    else
    {
      if (!xTask.m_bActive)
      {
        if ((iIndex & 1) > 0)
          xImage.color = new Color (0.5f, 0.5f, 0.8f);  // Grey-blue
        else
          xImage.color = new Color (0.7f, 0.7f, 1.0f);  // Grey-blue
      }
      else
      {
        if ((iIndex & 1) > 0)
          xImage.color = new Color (0.8f, 0.8f, 0.8f);  // Grey
        else
          xImage.color = Color.white;                   // White
      }
    }
  }
  
}
