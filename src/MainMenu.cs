/*
 * Runs a paged menu: it holds the pages, the active page and a history of visited pages, and
 * passes input to the active page. Navigation happens in two steps. Navigate hides the current
 * page, pushes it onto the history and clears the active page. NavigateFinish, a coroutine, then
 * waits for navigationAllowed before it shows the new page and raises OnClick. While a navigation
 * is running, navigationInProgress makes further navigation calls do nothing. Start wires every
 * page's click and select delegates back to this menu, so button clicks on a page return here and
 * are turned into page changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MainMenu : MonoBehaviourInputFocus
{
    /// <summary>
    /// Pages[0] is the page Show opens, and Show does nothing if the list is empty; pages are
    /// matched by GameObject name in FindPage and in _OnClick.
    /// </summary>
    public List<MenuPage> Pages = new List<MenuPage>();
    [HideInInspector]
    public MenuPage m_xActivatePage;
    [HideInInspector]
    public List<MenuPage> m_axNavigationPage;
    [HideInInspector]
    public EventMenuOnClick OnClick;
    [HideInInspector]
    public EventMenuOnClick OnSelect;
    [HideInInspector]
    public bool m_bVisible;
    [HideInInspector]
    public bool navigationAllowed = true;
    /// <summary>
    /// Set by Navigate and cleared at the end of NavigateFinish or by an instant Hide; while set,
    /// Navigate and NavigateBack return at once.
    /// </summary>
    bool navigationInProgress;

    [Header("Title Localization")]
    [SerializeField]
    Image titleImage;
    [SerializeField]
    Sprite titleSpriteEnglish;
    [SerializeField]
    Sprite titleSpriteGerman;

    /// <summary>
    /// Linear scan by GameObject name that returns the first match, or null if no page has that
    /// name.
    /// </summary>
    public MenuPage FindPage(string sName)
    {
        foreach (MenuPage xPage in Pages)
        {
            if (xPage.name == sName)
            {
                return xPage;
            }
        }

        return null;
    }

    public override bool OnCanSetFocus()
    {
        return true;
    }

    public override void OnSetFocus(bool bFocus)
    {

    }

    /// <summary>
    /// Returns whether the input was consumed; it returns false while hidden or mid-navigation, so
    /// the input is not used here.
    /// </summary>
    public override bool OnInputAction(EInputAction eAction)
    {
        if (m_xActivatePage == null)
        {
            // Menu is hidden
            return false;
        }

        return m_xActivatePage.OnInputAction(eAction);
    }

    /// <summary>
    /// Searches the child hierarchy by name on every call and does nothing if no matching text
    /// exists.
    /// </summary>
    public void SetStatusText(string sText)
    {
        TextMeshProUGUI status = transform.FindDeepChild<TextMeshProUGUI>("textSteamStatus");
        if (status != null)
        {
            status.text = sText;
        }
    }

    /// <summary>
    /// Example: with A active, Navigate(B) pushes A onto the history, hides A, clears the active
    /// page, and the coroutine later shows B. Navigating to the page that is already active returns
    /// before the history changes.
    /// </summary>
    public void Navigate(MenuPage xPage, bool bSaveNavigation = true)
    {
        if (navigationInProgress)
        {
            return;
        }

        if (m_xActivatePage == xPage)
        {
            return;
        }

        navigationInProgress = true;

        if (m_xActivatePage != null)
        {
            if (bSaveNavigation)
            {
                m_axNavigationPage.Add(m_xActivatePage);
            }

            m_xActivatePage.Hide();
        }

        m_xActivatePage = null;

        StartCoroutine(NavigateFinish(xPage, bSaveNavigation));
    }

    /// <summary>
    /// Each yield waits one frame before navigationAllowed is checked again.
    /// </summary>
    IEnumerator NavigateFinish(MenuPage xPage, bool bSaveNavigation)
    {
        while (!navigationAllowed)
        {
            yield return 0;
        }

        m_xActivatePage = xPage;

        if (m_xActivatePage != null)
        {
            // bSaveNavigation is passed as the page's reset flag, so forward navigation selects
            // the first enabled item and back navigation restores the page's previous selection.
            m_xActivatePage.Show(false, bSaveNavigation);
        }

        if (OnClick != null)
        {
            // A null button tells listeners that this is a page change rather than a button click.
            OnClick(m_xActivatePage, null);
        }

        if (bSaveNavigation)
        {
            m_xActivatePage.SelectDefaultMenuItem();
        }

        navigationInProgress = false;
    }

    /// <summary>
    /// Pops the history: with history [A, B] and C active, it goes to B and leaves [A]. Navigating
    /// with bSaveNavigation false keeps C out of the history, so going back never loops.
    /// </summary>
    public void NavigateBack()
    {
        if (navigationInProgress)
        {
            return;
        }

        if (m_axNavigationPage.Count == 0)
        {
            return;
        }

        MenuPage xPage = m_axNavigationPage[m_axNavigationPage.Count - 1];
        // Removes the last entry, so earlier copies of the same page stay in history.
        m_axNavigationPage.RemoveAt(m_axNavigationPage.Count - 1);

        Navigate(xPage, false);
    }

    /// <summary>
    /// Receives clicks from every page through the delegates set in Start. Example: a button named
    /// "Options" opens the page named "Page_Options", while a button with no matching page only
    /// plays a sound and raises OnClick. The click sound and the OnClick call happen only when a
    /// listener exists.
    /// </summary>
    private void _OnClick(MenuPage xPage, ButtonImageSwap xButton)
    {
        if (xButton.name == "_Back")
        {
            MainMusic.Play(ESoundEffect.MenuBack);

            NavigateBack();
        }
        else
        {
            foreach (MenuPage xMenuPage in Pages)
            {
                if (xMenuPage.name == "Page_" + xButton.name)
                {
                    MainMusic.Play(ESoundEffect.MenuShowPage);

                    Navigate(xMenuPage);
                    break;
                }
            }
        }

        if (OnClick != null)
        {
            if (xButton.m_eTextureState == EButtonTextureState.Disabled)
            {
                MainMusic.Play(ESoundEffect.MenuClickDisabled);
            }
            else
            {
                MainMusic.Play(ESoundEffect.MenuClick);
            }
            
            OnClick(xPage, xButton);
        }
    }

    private void _OnSelect(MenuPage xPage, ButtonImageSwap xButton)
    {
        if (OnSelect != null)
        {
            OnSelect(xPage, xButton);
        }
    }

    /// <summary>
    /// The active page and history are cleared before Navigate, so the first page is not pushed
    /// onto the history.
    /// </summary>
    public void Show(bool bInstant = false)
    {
        if (Pages.Count == 0)
            return;

        m_bVisible = true;

        if (bInstant)
        {
            gameObject.SetActive(true);
        }
        else
        {
            UITransitionManager.AddTransition(gameObject, EUITransitionType.SlideIn, 0f, 0f, 0.25f);
        }

        m_xActivatePage = null;
        m_axNavigationPage.Clear();

        Navigate(Pages[0]);

        // Starts at 1 because Navigate already shows page 0.
        for (int i = 1; i < Pages.Count; i++)
        {
            Pages[i].Hide(true);
        }

        TInput.SetFocus(this);
    }

    public void Hide(bool bInstant = false)
    {
        m_bVisible = false;

        if (bInstant)
        {
            // Deactivating the GameObject stops its running coroutines, so the flag is cleared
            // here or later navigation would stay blocked.
            gameObject.SetActive(false);
            navigationInProgress = false;
        }
        else
        {
            UITransitionManager.AddTransition(gameObject, EUITransitionType.SlideOut, 0f, 0f, 0.25f);
        }

        TInput.ReleaseFocus(this);

        if (FormManager.me.formAdministration.SelectedGroup == EAdminGroup.Driving)
        { 
            // Only activate the last vehicle the player was using when closing the main menu
            // if the admin page.
            MainGame.me.ActivateLastVehicle(); 
        }
    }

    /// <summary>
    /// Hides every page instantly and clears the history, but leaves the menu GameObject itself as
    /// it is.
    /// </summary>
    public void ShowTitle()
    {
        m_bVisible = false;

        m_xActivatePage = null;
        m_axNavigationPage.Clear();

        for (int i = 0; i < Pages.Count; i++)
        {
            Pages[i].Hide(true);
        }

        TInput.ReleaseFocus(this);
    }

    /// <summary>
    /// Gives each page its menu and handlers before Initialize collects the page's buttons.
    /// </summary>
    private void Start()
    {
        foreach (MenuPage xPage in Pages)
        {
            xPage.m_xMenu = this;
            xPage.OnClick = _OnClick;
            xPage.OnSelect = _OnSelect;

            xPage.Initialize();
        }
    }

    /// <summary>
    /// Runs every frame, so a language change shows on the next frame; an unset or non-German
    /// language gets the English sprite.
    /// </summary>
    void Update()
    {
        TLocaLanguage xActiveLanguage = LocalizationManager.m_xActiveLanguage;
        if (xActiveLanguage != null && xActiveLanguage.systemLanguage == Ralleno.Framework20.Language.German)
        {
            titleImage.sprite = titleSpriteGerman;
        }
        else
        {
            titleImage.sprite = titleSpriteEnglish;
        }
    }
}
