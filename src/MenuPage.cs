/*
 * Runs one menu page. Initialize collects the page's buttons into m_axMenuItem, and the page then
 * tracks one selected Button. Input actions move that selection along Unity's Selectable
 * navigation, adjust the selected button, or click it. Clicks and selections go out through the
 * OnClick and OnSelect delegates, which MainMenu assigns. Show and Hide either animate the page
 * and its optional side panels through UITransitionManager or switch them on and off at once.
 * SetSlider and SetOptions configure named slider and option buttons.
 */
using Ralleno.Framework20;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuPage : MonoBehaviour
{
    /// <summary>
    /// Added to m_axMenuItem after the child buttons, and null entries are skipped; a button that
    /// is also a child is added twice.
    /// </summary>
    public List<ButtonImageSwap> Buttons = new List<ButtonImageSwap>();
    public GameObject SideMenu;
    public GameObject RightSideMenu;
    public GameObject HelpIcons;
    [HideInInspector]
    public List<ButtonImageSwap> m_axMenuItem = new List<ButtonImageSwap>();
    [HideInInspector]
    public MainMenu m_xMenu;
    [HideInInspector]
    public EventMenuOnClick OnClick;
    [HideInInspector]
    public EventMenuOnClick OnSelect;

    /// <summary>
    /// The highlighted Button; null until the first Select.
    /// </summary>
    private Button m_xSelected;

    /// <summary>
    /// Found in Initialize on RightSideMenu, and it gets the first chance to handle each input.
    /// </summary>
    private MonoBehaviourInputFocus rightSideMenuInputFocus;

    public event Action OnMenuPageHide;

    /// <summary>
    /// A null argument is ignored, so moving past the edge of the navigation (a null neighbor)
    /// keeps the current selection. The old button returns to Normal and plays its select sound,
    /// then the new one becomes Active and OnSelect is raised; selecting the same button again
    /// repeats all of this.
    /// </summary>
    public void Select(Button xButton, bool bInstant = false)
    {
        if (xButton == null)
            return;

        if (m_xSelected != null)
        {
            ButtonImageSwap xButtonImageSwap = m_xSelected.GetComponent<ButtonImageSwap>();
            if (xButtonImageSwap != null)
            {
                xButtonImageSwap.SetState(EButtonState.Normal, bInstant);

                MainMusic.Play(xButtonImageSwap.SoundEffectSelect);
            }
        }

        m_xSelected = xButton;

        if (m_xSelected != null)
        {
            ButtonImageSwap xButtonImageSwap = m_xSelected.GetComponent<ButtonImageSwap>();
            if (xButtonImageSwap != null)
            {
                xButtonImageSwap.SetState(EButtonState.Active, bInstant);
            }

            ImageSwapController xController = m_xSelected.GetComponent<ImageSwapController>();
            if (xController != null)
            {
                xController.Activate(bInstant);
            }

            if (OnSelect != null)
            {
                OnSelect(this, xButton.GetComponent<ButtonImageSwap>());
            }
        }
    }

    /// <summary>
    /// Returns true when the input is consumed. It is checked in this order: a running transition
    /// blocks everything, then the right side menu, then Back, then recovery of a missing or
    /// disabled selection, and finally movement or Accept.
    /// </summary>
    public bool OnInputAction(EInputAction eAction)
    {
        if (UITransitionManager.me.isInTransition(gameObject))
        {
            //We are still transitions / Do not do anything
            return true; 
        }

        if (rightSideMenuInputFocus != null && rightSideMenuInputFocus.OnInputAction(eAction))
        {
            // Input is being handled by the right side menu.
            return true;
        }

        if (eAction == EInputAction.Back)
        {
            // Back only acts when "_Back" exists and is enabled; MainMenu turns that click into
            // NavigateBack.
            ButtonImageSwap backButton = FindButton("_Back");
            if (backButton != null && backButton.Enabled)
            {
                OnClick(this, backButton);

                return true;
            }

            return false;
        }

        bool bSelectedButtonDisabled = false;
        if (m_xSelected != null)
        {
            ButtonImageSwap xSwap = m_xSelected.GetComponent<ButtonImageSwap>();
            if (xSwap != null)
            {
                bSelectedButtonDisabled = !xSwap.Enabled;
            }
        }

        // Here the action is used to select the first enabled item instead of being applied, so
        // Down with nothing selected only selects that item.
        if (m_xSelected == null || bSelectedButtonDisabled)
        {
            bool bSelected = false;
            for (int i = 0; i < m_axMenuItem.Count; i++)
            {
                if (m_axMenuItem[i].Enabled)
                {
                    Select(m_axMenuItem[i].GetComponent<Button>());

                    bSelected = true;
                    break;
                }
            }

            if (!bSelected)
            {
                // Now way to navigate, just select first element
                Select(m_axMenuItem[0].GetComponent<Button>());
            }

            return true;
        }

        ButtonImageSwap xButtonSwap = m_xSelected.GetComponent<ButtonImageSwap>();
        switch (eAction)
        {
            case EInputAction.Up: Select(m_xSelected.FindSelectableOnUp() as Button); break;
            case EInputAction.Down: Select(m_xSelected.FindSelectableOnDown() as Button); break;

            case EInputAction.Left:
            {
                // When ActionLeft reports that the button handled the press, the selection stays
                // where it is.
                if (!xButtonSwap.ActionLeft())
                {
                    Select(m_xSelected.FindSelectableOnLeft() as Button);
                }
                else
                {
                    return true;
                }
                break;
            }

            case EInputAction.Right:
            {
                if (!xButtonSwap.ActionRight())
                {
                    Select(m_xSelected.FindSelectableOnRight() as Button);
                }
                else
                {
                    return true;
                }
                break;
            }

            case EInputAction.Accept:
            {
                // Goes straight to OnClick and skips _OnClick's log line.
                OnClick(this, m_xSelected.GetComponent<ButtonImageSwap>());
                break;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns the first collected button with that GameObject name, or null if none matches.
    /// </summary>
    public ButtonImageSwap FindButton(string sButtonName)
    {
        foreach (ButtonImageSwap xButton in m_axMenuItem)
        {
            if (xButton.name == sButtonName)
            {
                return xButton;
            }
        }

        return null;
    }

    /// <summary>
    /// Disabling the selected button moves the selection to the first enabled item; if no item is
    /// enabled, the selection does not change.
    /// </summary>
    public void EnableButton(string sButtonName, bool bEnable = true)
    {
        ButtonImageSwap xButtonSwap = FindButton(sButtonName);
        if (xButtonSwap == null)
            return;

        xButtonSwap.SetEnable(bEnable);

        // If this button is disabled and this was the active one, select another
        if (!bEnable)
        {
            if (m_xSelected == xButtonSwap.GetComponent<Button>())
            {
                SelectDefaultMenuItem();
            }
        }
    }

    /// <summary>
    /// Selects the first enabled item in m_axMenuItem order instantly, and does nothing if none is
    /// enabled.
    /// </summary>
    public void SelectDefaultMenuItem()
    {
        for (int i = 0; i < m_axMenuItem.Count; i++)
        {
            if (m_axMenuItem[i].Enabled)
            {
                Select(m_axMenuItem[i].GetComponent<Button>(), true);
                break;
            }
        }
    }

    /// <summary>
    /// fValue is scaled by maxValue, so 0.5 with a maximum of 10 sets 5. Old listeners are removed
    /// first so repeated calls don't stack. The callback gets the page, button and tag but not the
    /// new value.
    /// </summary>
    public void SetSlider(string sButtonName, float fValue, EventMenuOnValueChanged xCallback = null, int iTag = 0)
    {
        ButtonImageSwap xButton = FindButton(sButtonName);
        if (xButton == null)
            return;

        if (xButton.m_xSlider == null)
            return;

        xButton.m_xSlider.value = fValue * xButton.m_xSlider.maxValue;
        xButton.m_xSlider.onValueChanged.RemoveAllListeners();
        if (xCallback != null)
        {
            xButton.m_xSlider.onValueChanged.AddListener((float fValue2) =>
            {
                xCallback(this, xButton, iTag);
            });
        }
    }

    /// <summary>
    /// An iValue of -1 keeps the current ActiveOption, and a null axOptions keeps the existing
    /// list. Each call replaces OnOptionChanged, and the label is localized through L().
    /// </summary>
    public void SetOptions(string sButtonName, int iValue, string[] axOptions, EventMenuOnValueChanged xCallback = null, int iTag = 0)
    {
        ButtonImageSwap xButton = FindButton(sButtonName);
        if (xButton == null)
            return;

        if (xButton.OptionsTarget == null)
            return;

        // Fill the options list
        if (axOptions != null)
        {
            xButton.OptionsList = axOptions;
        }

        // Set the active value
        if (iValue == -1)
        {
            iValue = xButton.ActiveOption;
        }
        xButton.ActiveOption = iValue;

        // Set its label
        xButton.OptionsTarget.text = xButton.OptionsList[iValue].L();

        // Receive callback from changes
        xButton.OnOptionChanged = () =>
        {
            if (xCallback != null)
            {
                xCallback(this, xButton, iTag);
            }
        };
    }

    /// <summary>
    /// With bResetActiveIndex, the first enabled item is selected; without it, the previous
    /// m_xSelected is restored. Every item is set back to Normal before the final instant Select.
    /// </summary>
    public void Show(bool bInstant = false, bool bResetActiveIndex = true)
    {
        if (bInstant)
        {
            gameObject.SetActive(true);
            if (SideMenu != null)
                SideMenu.SetActive(true);
            if (RightSideMenu != null)
                RightSideMenu.SetActive(true);
            if (HelpIcons != null)
                HelpIcons.SetActive(true);
        }
        else
        {
            //X Transfrom change but cannot be changed elsewhere. Y transform changed by scripts:(
            UITransitionManager.AddTransition(gameObject, EUITransitionType.SlideIn, 100f, 500f, 0.5f);

            if (SideMenu != null)
                UITransitionManager.AddTransition(SideMenu, EUITransitionType.SlideIn, 400f, 0f, 0.5f);
            if(RightSideMenu != null)
                UITransitionManager.AddTransition(RightSideMenu, EUITransitionType.SlideIn, -700f, 0f, 0.5f);
            if (HelpIcons != null)
                UITransitionManager.AddTransition(HelpIcons, EUITransitionType.SlideIn, 0f, 0f, 0.5f);
        }

        Button dstButton = m_xSelected;

        if (bResetActiveIndex)
        {
            dstButton = null;
            for (int i = 0; i < m_axMenuItem.Count; i++)
            {
                if (m_axMenuItem[i].Enabled)
                {
                    dstButton = m_axMenuItem[i].GetComponent<Button>();
                    break;
                }
            }

            // Activates the controller of item 0 whichever item ends up selected.
            ImageSwapController xController = m_axMenuItem[0].GetComponent<ImageSwapController>();
            if (xController != null)
            {
                xController.Activate(bInstant);
            }
        }

        for (int i = 0; i < m_axMenuItem.Count; i++)
        {
            m_axMenuItem[i].GetComponent<ButtonImageSwap>().SetState(EButtonState.Normal, false, true);
        }
        Select(dstButton, true);
    }

    /// <summary>
    /// OnMenuPageHide is raised before the page hides. The selection is kept, so a later Show
    /// without reset can restore it.
    /// </summary>
    public void Hide(bool bInstant = false)
    {
        if (OnMenuPageHide != null)
        {
            OnMenuPageHide();
        }

        if (bInstant)
        {
            gameObject.SetActive(false);

            if (SideMenu != null)
                SideMenu.SetActive(false);
            if (RightSideMenu != null)
                RightSideMenu.SetActive(false);
            if (HelpIcons != null)
                HelpIcons.SetActive(false);
        }
        else
        {
            UITransitionManager.AddTransition(gameObject, EUITransitionType.SlideOut, 100f, 500f, 0.5f);

            if (SideMenu != null)
                UITransitionManager.AddTransition(SideMenu, EUITransitionType.SlideOut, 400f, 0f, 0.5f);
            if (RightSideMenu != null)
                UITransitionManager.AddTransition(RightSideMenu, EUITransitionType.SlideOut, -700f, 0f, 0.5f);
            if (HelpIcons != null)
                UITransitionManager.AddTransition(HelpIcons, EUITransitionType.SlideOut, 0f, 0f, 0.5f);
        }
    }

    /// <summary>
    /// Clicks the selected button from code, following the same route as a pointer click on it.
    /// </summary>
    public void ClickSelected()
    {
        if (m_xSelected == null)
        {
            return;
        }

        _OnClick(m_xSelected.GetComponent<ButtonImageSwap>());
    }

    private void _OnClick(ButtonImageSwap xButton)
    {
        Debug.Log("Select #" + xButton.name);

        if (OnClick != null)
        {
            OnClick(this, xButton);
        }
    }

    /// <summary>
    /// MainMenu.Start calls this once per page. Each call appends the buttons again and adds
    /// another click listener to each one.
    /// </summary>
    public void Initialize()
    {
        ButtonImageSwap[] axButton = gameObject.GetComponentsInChildren<ButtonImageSwap>();
        foreach (ButtonImageSwap xButton in axButton)
        {
            m_axMenuItem.Add(xButton);

            ButtonImageSwap xInnerButton = xButton;

            Button xInnerComp = xButton.GetComponent<Button>();
            if (xInnerComp != null)
            {
                // Button clicks go through _OnClick to OnClick, which MainMenu set in Start.
                xInnerComp.onClick.AddListener(() =>
                {
                    _OnClick(xInnerButton);
                });
            }
        }

        foreach (ButtonImageSwap xButton in Buttons)
        {
            if (xButton == null)
                continue;

            m_axMenuItem.Add(xButton);

            ButtonImageSwap xInnerButton = xButton;

            Button xInnerComp = xButton.GetComponent<Button>();
            if (xInnerComp != null)
            {
                xInnerComp.onClick.AddListener(() =>
                {
                    _OnClick(xInnerButton);
                });
            }
        }

        if (RightSideMenu != null)
        {
            rightSideMenuInputFocus = RightSideMenu.GetComponent<MonoBehaviourInputFocus>();
        }
    }

    private void Update()
    {
    }
}
