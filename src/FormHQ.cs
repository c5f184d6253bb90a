/*
 * Drives the headquarters menu: four buttons open the shared list form with personnel or vehicle
 * data, and keyboard or gamepad input moves a tracked button selection. Show activates the panel,
 * takes input focus, selects the vehicles button and starts a one-frame coroutine that clears
 * activatedThisFrame, which Hide reads to choose between instant deactivation and a slide-out.
 * Each click handler plays a sound, checks the tutorial gates, notifies a tutorial, then opens the
 * list with a close callback that hides the matching properties panel. The two available lists
 * also pass a sort callback, which reuses a sort index stored here.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;

public class FormHQ : MonoBehaviourInputFocus {

	#region Fields

	[SerializeField]
	private Button vehiclesButton;
	[SerializeField]
	private Button personnelButton;
	[SerializeField]
	private Button availableVehiclesButton;
	[SerializeField]
	private Button availablePersonnelButton;

	[SerializeField]
	private TextMeshProUGUI HQHeaderText;

	/// <summary>
	/// True from Show until DelayedFinishActivate resumes one frame later; while set, Hide only
	/// deactivates the object.
	/// </summary>
	private bool activatedThisFrame;

	private Button currentButton;

	/// <summary>
	/// These are passed by ref into FormList.Sort, which advances and wraps them, so each available
	/// list reopens with the sort it last had.
	/// </summary>
	private int m_iAvailablePersonnelSort;
	private int m_iAvailableVehicleSort;

	#endregion

	#region Methods
	
	public void Show()
	{
		HQHeaderText.text = LocalizationManager.L("Headquarters.Title");

		gameObject.SetActive(true);
		activatedThisFrame = true;
		TInput.SetFocus(this);

		// Selects the vehicles button on every Show unless it is already both tracked and selected
		// in the EventSystem, so reopening the panel always starts on vehicles.
		if(currentButton != vehiclesButton || EventSystem.current.currentSelectedGameObject != vehiclesButton.gameObject)
		{
			currentButton = vehiclesButton;
			m_xActiveButton = currentButton;
			EventSystem.current.SetSelectedGameObject(currentButton.gameObject);
		}

		// Must run after SetActive(true), because a coroutine cannot start on an inactive object.
		StartCoroutine (DelayedFinishActivate ());
	}

	public void Hide()
	{
		if (!gameObject.activeSelf)
			return;

		// A Hide in the same frame as Show skips closing the child forms and the slide-out
		// transition.
		if (activatedThisFrame) {
			gameObject.SetActive(false);
			return;
		}

		// Closes the properties panels and the list before sliding out; the list's OnCloseClick
		// does nothing while the tutorial forbids closing it.
		FormManager.me.formPersonnelProperties.OnCloseClick ();
		FormManager.me.formVehicleProperties.OnCloseClick ();
        FormManager.me.formList.OnCloseClick();

        UITransitionManager.AddTransition (gameObject, EUITransitionType.SlideOut);
	}

	public override void OnSetFocus(bool bFocus)
	{
		base.OnSetFocus(bFocus);

		if(bFocus)
		{
			// On regaining focus the selection falls back to the vehicles button only when nothing
			// is tracked; an existing selection is kept.
			if(currentButton == null || m_xActiveButton == null)
			{
				currentButton = vehiclesButton;
				m_xActiveButton = currentButton;
				EventSystem.current.SetSelectedGameObject(currentButton.gameObject);
			}
		}
	}

	public override bool OnInputAction(EInputAction eAction)
	{
		if(base.OnInputAction(eAction))
		{
			return true;
		}
		
		switch(eAction)
		{
			// Left, Right and Back are consumed with no effect, so this panel cannot be left with
			// Back and those inputs reach nothing else.
			case EInputAction.Left: 
			case EInputAction.Right:
				return true;

			case EInputAction.Up:
				if(currentButton == null)
				{
					currentButton = vehiclesButton;
					currentButton.Select();
				}
				else
				{		
					// Moves along Unity's Selectable navigation; a non-Button neighbour or no
					// neighbour leaves the selection where it is.
					Selectable pNewSelect = currentButton.FindSelectableOnUp();
					
					if (pNewSelect != null && pNewSelect is Button)
					{				
						currentButton = pNewSelect as Button;
						currentButton.Select();
					}
				}
				return true;
			
			case EInputAction.Down:
				if(currentButton == null)
				{
					currentButton = vehiclesButton;
					currentButton.Select();
				}
				else
				{		
					Selectable pNewSelect = currentButton.FindSelectableOnDown();
					
					if (pNewSelect != null && pNewSelect is Button)
					{				
						currentButton = pNewSelect as Button;
						currentButton.Select();
					}
				}
				return true;	

			case EInputAction.Back:
				return true;
				
			case EInputAction.Accept:
				if(currentButton != null)
				{
					// Accept runs the same onClick handlers as a pointer click, including the
					// tutorial checks.
					currentButton.onClick.Invoke();
				}
				return true;
		}

		return false;
	}

	void OnPersonnelSelectionChanged( TListAdapter xList, TPersonnel xPersonnel, int iIndex )
	{
		// Hides the vehicle panel first so that only one properties panel is open at a time.
		FormManager.me.formVehicleProperties.Hide();

		FormManager.me.formPersonnelProperties.Show( xPersonnel );
	}

	void OnAvailablePersonnelSort( FormList xList, bool bChangeSort )
	{
		xList.Sort( ref m_iAvailablePersonnelSort, bChangeSort );
	}

	void OnAvailableVehicleSort ( FormList xList, bool bChangeSort )
	{
		xList.Sort(ref m_iAvailableVehicleSort, bChangeSort );
	}



	public void OnPersonnelClick()
	{
		MainMusic.Play(ESoundEffect.MenuClick);
		
		// Both tutorials must allow controls; otherwise the click only plays the sound.
		if( TutorialManager.GetTutorial<ControlsTutorial>().ControlsEnabled() &&
			TutorialManager.GetTutorial<HQTutorial>().ControlsEnabled() )
		{
			TutorialManager.GetTutorial<PersonnelTutorial>().ViewPersonnelList();

			// FormList.Show calls the previous close callback before storing this one, so
			// switching lists also hides the personnel panel opened from the earlier list.
			FormManager.me.formList.Show( new TListAdapterPersonnelDetail(LocalizationManager.R("Personnel"), null, PersonnelManager.me.m_axPersonnel, OnPersonnelSelectionChanged),
			() =>
			{
				FormManager.me.formPersonnelProperties.Hide();
			} );
		}
	}
	
	public void OnAvailablePersonnelClick()
	{
		MainMusic.Play(ESoundEffect.MenuClick);

		// The available lists are gated by CloseListControlEnabled instead of ControlsEnabled, and
		// they are the only lists given a sort callback, so the sort button appears only for them.
		if( TutorialManager.GetTutorial<ControlsTutorial>().ControlsEnabled() &&
			TutorialManager.GetTutorial<HQTutorial>().CloseListControlEnabled() )
		{
			TutorialManager.GetTutorial<HQTutorial>().ViewPersonnelList();

			FormManager.me.formList.Show( new TListAdapterPersonnel(LocalizationManager.R("AvailablePersonnel"), PersonnelManager.me.m_axAvailable, OnPersonnelSelectionChanged),
			() =>
			{
				FormManager.me.formPersonnelProperties.Hide();
			},
			OnAvailablePersonnelSort);
		}
	}

	public void OnVehiclesClick()
	{
		MainMusic.Play(ESoundEffect.MenuClick);

		if( TutorialManager.GetTutorial<ControlsTutorial>().ControlsEnabled() &&
			TutorialManager.GetTutorial<HQTutorial>().ControlsEnabled() )
		{
			TutorialManager.GetTutorial<VehicleTutorial>().ViewVehicleList();

			// No selection callback is passed, so choosing a vehicle here does not open the
			// vehicle properties panel.
			FormManager.me.formList.Show( new TListAdapterVehicleDetail(LocalizationManager.R("Vehicles"), VehicleManager.me.m_axVehicle, null),
			() =>
			{
				FormManager.me.formVehicleProperties.Hide();
			});
		}
	}

	public void OnAvailableVehiclesClick()
	{
		MainMusic.Play(ESoundEffect.MenuClick);

		if( TutorialManager.GetTutorial<ControlsTutorial>().ControlsEnabled() &&
			TutorialManager.GetTutorial<HQTutorial>().CloseListControlEnabled() )
		{
			TutorialManager.GetTutorial<HQTutorial>().ViewVehicleList();
		
			FormManager.me.formList.Show( new TListAdapterVehicle(LocalizationManager.R("AvailableVehicles"), VehicleManager.me.m_axAvailable, null),
			() =>
			{
				FormManager.me.formVehicleProperties.Hide();
			},
			OnAvailableVehicleSort );
		}
	}
	
	#endregion
	
	#region Coroutine
	
	private IEnumerator DelayedFinishActivate ()
	{
		// Yielding 0 resumes on the next frame, so the flag stays set for the rest of the frame
		// Show ran in.
		yield return 0;
		activatedThisFrame = false;
	}
	
	#endregion
	
}
