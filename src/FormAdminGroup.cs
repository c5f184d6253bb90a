using UnityEngine;
using UnityEngine.UI;

using Ralleno.Framework20;
using Ralleno.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class FormAdminGroup : MonoBehaviourInputFocus
{
    public Transform Selection;
    public int Buttons = 0;

    /// <summary>
    /// -1 means no button is selected; valid selections run from 0 to Buttons - 1.
    /// </summary>
    [HideInInspector]
    public int m_iPosition = -1;
    [HideInInspector]
    public Vector3 m_xInitialPos = new Vector3();

    public void Show()
    {
        // Reset to no selection and hide the marker until focus is set.
        m_iPosition = -1;
        Selection.gameObject.SetActive(false);
    }

    /// <summary>
    /// Called whenever focus is set on this client.
    /// </summary>
    /// <param name="bFocus">Whether focus is being set or released.</param>
    public override void OnSetFocus(bool bFocus)
    {
        // Each step moves the marker 60 units up from its starting place, e.g. position 2 sits 120
        // above it, position -1 sits 60 below it.
        Selection.transform.transform.localPosition = m_xInitialPos + new Vector3(0, m_iPosition * 60, 0);

        Selection.gameObject.SetActive(bFocus);
        if (bFocus)
            MainMusic.Play(ESoundEffect.MenuSelectionChanged);
    }

    /// <summary>
    /// Processes input actions directed at this client. (Return true if you handled the action.)
    /// </summary>
    /// <param name="eAction">Action to process.</param>
    /// <returns></returns>
    public override bool OnInputAction(EInputAction eAction)
    {
        if (base.OnInputAction(eAction)) return true;
        // Sideways input is passed on to other clients.
        if (eAction == EInputAction.Left || eAction == EInputAction.Right) return false;

        if (eAction == EInputAction.Up)
        {
            // At the top button Up is swallowed without moving.
            if (m_iPosition >= Buttons - 1)
                return true;

            m_iPosition++;

            MainMusic.Play(ESoundEffect.MenuSelectionChanged);
        }

        if (eAction == EInputAction.Down)
        {
            // From no selection, Down is not handled so the client below can take it.
            if (m_iPosition <= -1)
                return false;

            m_iPosition--;

            MainMusic.Play(ESoundEffect.MenuSelectionChanged);
        }

        if (eAction == EInputAction.Accept)
        {
            Button[] myButtons = GetComponentsInChildren<Button>();
            MainMusic.Play(ESoundEffect.MenuClick);

            if (m_iPosition >= 0 && m_iPosition < myButtons.Length)
            {
                // Child buttons are found bottom to top relative to positions, so position 0 maps
                // to the last button found.
                myButtons[myButtons.Length - 1 - m_iPosition].onClick.Invoke();
            }
        }
        Selection.transform.transform.localPosition = m_xInitialPos + new Vector3(0, m_iPosition * 60, 0);

        // Reports handled only while a button is selected; with no selection the action passes on.
        return m_iPosition != -1;
    }

    /// <summary>
    /// Called by engine when object starts.
    /// </summary>
    void Start()
    {
        // Save initial position
        m_xInitialPos = Selection.transform.localPosition;
    }
}
