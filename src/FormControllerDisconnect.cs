using System;
using Ralleno.Framework20;
using Ralleno.UI;
using static Ralleno.Framework20.Profiles;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FormControllerDisconnect : MonoBehaviourInputFocus
{

    public TextMeshProUGUI titleText;
    public TextMeshProUGUI messageText;

    public Button cancelButton;

    private bool m_bShown = false;
    private bool m_bInitialized = false;
    private Profile disconnectProfile;
    private bool startHide = false;

    /// <summary>
    /// Raised when this form is shown or hidden.
    /// </summary>
    public event Action onShown, onHidden;

    /// <summary>
    /// Called by framework to see if this client can accept focus.
    /// </summary>
    /// <returns>Whether this client can accept focus.</returns>
    public override bool OnCanSetFocus()
    {
        // Focus is accepted only while the form is shown.
        return m_bShown;
    }

    /// <summary>
    /// Called whenever focus is set on this client.
    /// </summary>
    /// <param name="bFocus">Whether focus is being set or released.</param>
    public override void OnSetFocus(bool bFocus)
    {
    }

    /// <summary>
    /// Processes input actions directed at this client. (Return true if you handled the action.)
    /// </summary>
    /// <param name="eAction">Action to process.</param>
    /// <returns>True if the action was handled, false if it's to be passed on to other clients.</returns>
    public override bool OnInputAction(EInputAction eAction)
    {
        //
        // As a form you are expected to have a cancel/back button, so you probably want to implement this.
        // Or, if you don't want to processes the input, return false and the client behind you will try and process it.
        //

        if (eAction == EInputAction.Back)
        {
            // Every action is swallowed so nothing behind the dialog reacts while it is open.
            Hide();
        }

        //
        // Return true if you use this action so other clients aren't messed up.
        //

        return true;
    }

    /// <summary>
    /// Query if this form is shown.
    /// </summary>
    /// <returns>True if form client is or should be shown.</returns>
    public bool isShown()
    {
        return m_bShown;
    }

    /// <summary>
    /// Shows this form.
    /// </summary>
    public void Show(Profile profile)
    {
        // The profile is kept so the joystick pressed later is reassigned to it.
        disconnectProfile = profile;

        startHide = false;


        // Before Start has run, Show only records the request and activates the object; Start then
        // calls Show again to finish.
        if (m_bInitialized == false)
        {
            m_bShown = true;

            gameObject.SetActive(true);
            return;
        }

        // onShown fires only on a hidden-to-shown change, so repeated Show calls do not raise it
        // twice.
        if (m_bShown == false && onShown != null)
            onShown();

        // Show this form only if it's NOT already shown
        if (m_bShown == false || gameObject.activeSelf == false || UITransitionManager.me.isInTransition(gameObject))
        {
            m_bShown = true;

            // Start slide-in transition
            UITransitionManager.AddTransition(gameObject, EUITransitionType.SlideIn, 0.0f, 0.0f, 0.25f);
        }

        // The cancel button becomes the active button so pad navigation starts on it.
        m_xActiveButton = cancelButton;
        cancelButton.gameObject.SetActive(true);

        // Set focus on this form
        titleText.text = LocalizationManager.L("controller_disconnect_title");
        messageText.text = LocalizationManager.L("controller_disconnect_message");
        TInput.SetFocus(this);
    }

    /// <summary>
    /// Hides this form.
    /// </summary>
    public void Hide()
    {
        // Try and hide this form only if the form is shown.
        if (m_bShown == true)
        {
            UITransitionManager.AddTransition(gameObject, EUITransitionType.SlideOut, 0.0f, 0.0f, 0.25f);

            if (onHidden != null)
                onHidden();
        }

        // Cleared even when already hidden, and focus is released in both cases, so Hide is safe
        // to call repeatedly.
        m_bShown = false;

        // Release focus from this form.
        TInput.ReleaseFocus(this);
    }

    public void OnCancel()
    {
        Hide();
    }

    /// <summary>
    /// Called by engine when object starts.
    /// </summary>
    private void Start()
    {
        // Required: Force initialize so the control starts disabled
        m_bInitialized = true;

        // However if the client was enabled, call OnShown event now, since Show, set to true.
        if (m_bShown)
        {
            // Start raises onShown itself because the early Show left m_bShown true, which stops
            // the later Show from raising it.
            if (onShown != null)
                onShown();

            Show(disconnectProfile);
        }
        else
        {
            // Forms not asked to show start inactive.
            gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (m_bShown)
        {
            Joystick joystick = null;

            // While shown, every joystick is polled each frame; the first whose button 0 was
            // released this frame is taken.
            int joystickCount = ReInput.controllers.Joysticks.Count;
            for (int i = 0; i < joystickCount; i++)
            {
                if (ReInput.controllers.Joysticks[i].GetButtonUp(0))
                {
                    joystick = ReInput.controllers.Joysticks[i];
                    break;
                }
            }

            if(joystick != null)
            {
                // Only a joystick reporting a system id is reassigned; otherwise the dialog stays
                // open and keeps waiting.
                if (joystick.systemId != null)
                {
                    startHide = true;
                    // Reconnect happens before Hide so the profile has its controller when
                    // onHidden listeners run.
                    UserInput.ReconnectJoystick(disconnectProfile, joystick);

                    if (startHide == true)
                    {
                        Hide();
                    }
                }
            }
        }
    }

}
