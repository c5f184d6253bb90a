/*
 * Static front end over Rewired for player 0 that owns the single FocusManager and forwards focus
 * calls to it. Button and axis queries return 0 or false until the player has been obtained. Start
 * fetches the player once ReInput is ready. Update retries Start each frame until it succeeds, and
 * only then runs the FocusManager's Update. GetActionKeyName reports the keyboard key bound to a
 * named action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rewired;

public class TInput
{
	/// <summary>
	/// Null until Start succeeds; the query methods check it before use.
	/// </summary>
	public static Player m_xInput = null;
	public static FocusManager m_xFocusManager = new FocusManager();

	public static void ReleaseSelection()
	{
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( null );
	}

	/// <summary>
	/// When there is no explicit target, focus is searched by position in the eAction direction.
	/// </summary>
	public static void SetFocus(MonoBehaviourInputFocus xFocus, EInputAction eAction)
	{
		if (xFocus != null)
		{
			SetFocus(xFocus);
		}
		else
		{
			m_xFocusManager.MoveFocus(eAction);
		}
	}

	public static void SetFocus(MonoBehaviourInputFocus xFocus)
	{
		m_xFocusManager.SetFocus(xFocus);
	}

	public static void ReleaseFocus(MonoBehaviourInputFocus xReleaseFocus)
	{
		m_xFocusManager.ReleaseFocus(xReleaseFocus);
	}

	/// <summary>
	/// Scans the keyboard maps of controller id 0 and returns the KeyCode name of the first binding
	/// whose action name matches, or an empty string. Unlike the query methods, it dereferences
	/// m_xInput without a null check.
	/// </summary>
	public static string GetActionKeyName(string sAction)
	{
		IList<ControllerMap> axControllerMaps = m_xInput.controllers.maps.GetMaps( ControllerType.Keyboard, 0 );
		foreach(ControllerMap cMap in axControllerMaps)
		{
			IList<ActionElementMap> axActionElementMaps = cMap.AllMaps;
			for(int i = 0; i < axActionElementMaps.Count; i++)
			{
				InputAction xInputAction = Rewired.ReInput.mapping.GetAction( axActionElementMaps[i].actionId );
				if(xInputAction.name == sAction)
				{
					return (axActionElementMaps[i].keyboardKeyCode).ToString();
				}
			}
		}
		
		return string.Empty;
	}

	public static string GetActionKeyName(string sAction, bool bNegative)
	{
		IList<ControllerMap> axControllerMaps = m_xInput.controllers.maps.GetMaps(ControllerType.Keyboard, 0 );
		foreach(ControllerMap cMap in axControllerMaps)
		{
			IList<ActionElementMap> axActionElementMaps = cMap.AllMaps;
			for( int i = 0; i < axActionElementMaps.Count; i++)
			{
				InputAction xInputAction = ReInput.mapping.GetAction( axActionElementMaps[i].actionId );

				// if this is a bad pole then don't bother
				if(bNegative && axActionElementMaps[i].axisContribution == Pole.Positive )
				{
					continue;
				}
				
				if(!bNegative && axActionElementMaps[i].axisContribution == Pole.Negative )
				{
					continue;
				}

				if( xInputAction.name == sAction )
				{
					return (axActionElementMaps[i].keyboardKeyCode).ToString();
				}
			}
		}
		
		return string.Empty;
	}
	
	public static void Start()
	{
		if(!ReInput.isReady||ReInput.players == null)
		{
			return;
		}
		
		m_xInput = ReInput.players.GetPlayer(0) ;
	}

	public static void Update()
	{
		// While there is no player, each frame retries Start and skips focus handling for that
		// frame.
		if(null == m_xInput)
		{
			Start();
			return;
		}

		m_xFocusManager.Update();
	}
	
	

	/// <summary>
	/// legacy code, does nothing
	/// </summary>
	public static void SetInput(string sName)
	{

	}


	public static float GetAxis(string sAxisName)
	{
		if(null == m_xInput)
		{
			return 0.0f;
		}
		
		return m_xInput.GetAxis(sAxisName);
	}
	
	public static float GetAxisMouseCondition(string sAxisName, int iButton = 1)
	{
		if(null == m_xInput)
		{
			return 0.0f;
		}
		float fAxis = m_xInput.GetAxis(sAxisName);
		
		// if last active controller is mouse then we must deliver some condition
		if(ReInput.controllers.GetLastActiveControllerType() == ControllerType.Mouse)
		{
			if(!ReInput.controllers.Mouse.GetButton( iButton ))
			{
				fAxis = 0.0f;
			}
		}

		return fAxis;
	}
	
	public static float GetInput(string sName)
	{
		if(null == m_xInput)
		{
			return 0.0f;
		}
		
		// FocusManager tests this against 1 to see whether MenuModifier is held.
		return m_xInput.GetButton(sName)? 1:0;
	}

	public static bool GetInputDown(string sName)
	{
		if(null == m_xInput)
		{
			return false;
		}
		
		return m_xInput.GetButtonDown(sName);
	}

	public static bool isActionDown(EInputAction eInput)
	{
		if(null == m_xInput)
		{
			return false;
		}
		
		// Uses the same action-to-button names as FocusManager.Update; None and unlisted values
		// return false.
		switch(eInput)
		{
			case EInputAction.Up:		return m_xInput.GetButtonDown("Up");
			case EInputAction.Down:		return m_xInput.GetButtonDown("Down");
			case EInputAction.Left:		return m_xInput.GetButtonDown("Left");
			case EInputAction.Right:	return m_xInput.GetButtonDown("Right");
			case EInputAction.Accept:	return m_xInput.GetButtonDown("Action");
			case EInputAction.Back:		return m_xInput.GetButtonDown("Cancel");
			case EInputAction.Alternate:return m_xInput.GetButtonDown("Alternate");
		}
		
		return false;
	}
}
