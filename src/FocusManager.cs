/*
 * Decides which MonoBehaviourInputFocus receives menu input, keeping a stack of focus candidates
 * whose last entry is the one to fall back to. SetFocus moves a focus to the top of the stack and
 * swaps the active one. While doing so it stores the outgoing focus's selected button and
 * reselects the incoming focus's stored button. ReleaseFocus and the per-frame Update prune the
 * stack and return to its top through ActivateFocus. Update also reads directional and action
 * buttons through TInput and hands the action to the form administration first when MenuModifier
 * is held, then to the active focus.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FocusManager
{
	/// <summary>
	/// The focus that currently gets input; SetFocus and ReleaseFocus change it.
	/// </summary>
	public MonoBehaviourInputFocus m_xActiveInputFocus = null;
	public EInputAction m_xLastInputAction = EInputAction.None;

	public List<MonoBehaviourInputFocus> m_axInputFocus = new List<MonoBehaviourInputFocus>();
	/// <summary>
	/// Last entry is what ActivateFocus restores; SetFocus removes before adding, so each focus
	/// appears at most once.
	/// </summary>
	public List<MonoBehaviourInputFocus> m_axStack = new List<MonoBehaviourInputFocus>();

	private bool m_bInputExecuted = false;

	/// <summary>
	/// Update sets this to false before dispatching each action.
	/// </summary>
	public bool InputExecuted { get { return m_bInputExecuted; } set { m_bInputExecuted = value; } }

	public void Register(MonoBehaviourInputFocus xFocus)
	{
		m_axInputFocus.Add(xFocus);
	}

	public void SetFocus(MonoBehaviourInputFocus xFocus)
	{
		if (xFocus == null)
		{
			return;
		}

		// The reorder happens before the checks below, so the focus moves to the top even when it
		// is already active or OnCanSetFocus refuses it.
		m_axStack.Remove(xFocus);
		m_axStack.Add(xFocus);

		if (xFocus == null)
		{
			return;
		}

		if (m_xActiveInputFocus == xFocus)
		{
			return;
		}

		if (m_xActiveInputFocus != null)
		{
			// Only the incoming focus is asked, and only when another is active; a refusal leaves
			// the stack reordered but the active focus unchanged.
			if (!xFocus.OnCanSetFocus())
			{
				return;
			}

			// Keeps the outgoing focus's selected button so the Select call below restores it when
			// that focus becomes active again.
			m_xActiveInputFocus.m_xActiveButton = ButtonSelected.Selected;
			ButtonSelected.ReleaseFocus();

			m_xActiveInputFocus.SetFocus(false);
			m_xActiveInputFocus = null;
		}

		m_xActiveInputFocus = xFocus;

		if (m_xActiveInputFocus != null)
		{
			m_xActiveInputFocus.SetFocus(true);

			if (m_xActiveInputFocus.m_xActiveButton != null)
			{
				m_xActiveInputFocus.m_xActiveButton.Select();
			}
		}
	}

	/// <summary>
	/// Example: stack [A, B] with B active; releasing B leaves [A] and ActivateFocus switches to A.
	/// If the stack empties, the active focus is turned off and nothing replaces it.
	/// </summary>
	public void ReleaseFocus(MonoBehaviourInputFocus xReleaseFocus)
	{
		if (m_xActiveInputFocus == null)
		{
			return;
		}
		
		m_axStack.Remove(xReleaseFocus);

		if (m_axStack.Count == 0)
		{
			m_xActiveInputFocus.SetFocus(false);
			m_xActiveInputFocus = null;
		}
		
		ActivateFocus();
	}

	public void ActivateFocus()
	{
		if (m_axStack.Count > 0)
		{
			SetFocus(m_axStack.Last());
		}
	}

	/// <summary>
	/// Needs an active focus, since every offset is measured from it. The score is the offset along
	/// the requested axis, and the smallest positive one wins. Moving Right from x=0 past entries
	/// at x=3 and x=5 picks x=3. The active focus scores 0 and is skipped, and the perpendicular
	/// distance is ignored.
	/// </summary>
	public MonoBehaviourInputFocus FindFocus(EInputAction eAction)
	{
		if (eAction != EInputAction.Up &&
			eAction != EInputAction.Down &&
			eAction != EInputAction.Left &&
			eAction != EInputAction.Right)
		{
			return null;
		}

		// what is the closest of the stack
		float fDot = 0.0f;
		// The first positive candidate is always taken because xClosest is still null, so fDot
		// starting at 0 does not block it.
		MonoBehaviourInputFocus xClosest = null;
		for (int iStack = 0; iStack < m_axStack.Count; iStack++)
		{
			Vector3 xVector = m_axStack[iStack].transform.position - m_xActiveInputFocus.transform.position;

			// what is the dot
			float fCurrentDot = 0.0f;
			switch (eAction)
			{
				case EInputAction.Left:		fCurrentDot = -xVector.x;		break;
				case EInputAction.Right:	fCurrentDot =  xVector.x;		break;
				case EInputAction.Up:		fCurrentDot =  xVector.y;		break;
				case EInputAction.Down:		fCurrentDot = -xVector.y;		break;
			}

			if (fCurrentDot > 0.0f)
			{
				// test if we found a closer dot
				if (xClosest == null || fCurrentDot < fDot)
				{
					xClosest = m_axStack[iStack];
					fDot = fCurrentDot;
				}
			}
		}

		return xClosest;
	}

	public void MoveFocus(EInputAction eAction)
	{
		MonoBehaviourInputFocus xFocus = FindFocus(eAction);
		if (xFocus != null)
		{
			SetFocus(xFocus);
		}
	}

	public void Update()
	{
        #region Create debug
        if (Ralleno.Build.Utilities.isDebugBuild)
        {
            string sDebug = string.Empty;

            if (m_xActiveInputFocus != null)
            {
                sDebug += "active form: " + m_xActiveInputFocus.ToString() + "\n";
            }

            if (ButtonSelected.Selected != null)
            {
                sDebug += "active button: " + ButtonSelected.Selected.name + "\n";
            }
            
            for (int iStack = 0; iStack < m_axStack.Count; iStack++)
            {
                sDebug += "   [" + iStack + "] " + m_axStack[iStack].ToString() + "\n";
            }
            
            DebugInfo.Set(sDebug);
        }
        #endregion

        // remove inactive focusses
        for (int iStack = 0; iStack < m_axStack.Count; iStack++)
		{
			if (!m_axStack[iStack].gameObject.activeSelf)
			{
				// Decrementing after RemoveAt keeps the index on the element that shifted into the
				// removed slot.
				m_axStack.RemoveAt(iStack--);
			}
		}

		// If pruning emptied the stack, ActivateFocus does nothing and the inactive focus stays
		// active.
		if (m_xActiveInputFocus != null && !m_xActiveInputFocus.gameObject.activeSelf)
		{
			ActivateFocus();
		}

		// test for input
		#region Test input
		bool bAllowInput = (TInput.GetInput("MenuModifier") == 1);
		// Holding MenuModifier lets actions through even with no active focus.
		if(m_xActiveInputFocus == null && bAllowInput == false){
			return;
		}
		if(TInput.m_xInput == null){
			return;
		}

		m_xLastInputAction = EInputAction.None;
		
		// Later checks overwrite earlier ones, so Up and Action pressed in the same frame yield
		// Accept.
		if(TInput.GetInputDown("Up") ){ m_xLastInputAction = EInputAction.Up; }
		if(TInput.GetInputDown("Down") ){ m_xLastInputAction = EInputAction.Down; }
		if(TInput.GetInputDown("Left") ){ m_xLastInputAction = EInputAction.Left; }
		if(TInput.GetInputDown("Right") ){ m_xLastInputAction = EInputAction.Right; }
		if(TInput.GetInputDown("Action") ){ m_xLastInputAction = EInputAction.Accept; }
		if(TInput.GetInputDown("Cancel") ){ m_xLastInputAction = EInputAction.Back; }
		if(TInput.GetInputDown("Alternate") ){ m_xLastInputAction = EInputAction.Alternate; }

		if(m_xLastInputAction != EInputAction.None) 
		{
			InputExecuted = false;

			// send it towards the management
			bool bExecuted = false;
			if(bAllowInput){
				// A true result means the administration consumed the action, and the active focus
				// does not see it.
				bExecuted = FormManager.me.formAdministration.OnInputAction( m_xLastInputAction );
			}
			
			// if the management didn't take the input then give it to the form
			if(!bExecuted && m_xActiveInputFocus != null){
				m_xActiveInputFocus.InputAction( m_xLastInputAction );
			}
		}
		#endregion
	}
}
