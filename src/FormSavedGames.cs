/*
 * Builds and runs a menu list of saved games that works in save, load or delete mode and can be
 * navigated with directional input. RefreshSearchResults starts an asynchronous UserData search,
 * and its completion handler rebuilds the list. The list holds one button per result, up to six,
 * next to a New Game button made once in Start and a disabled "No results" placeholder. Choosing
 * an entry starts a save, a load, or a mount followed by a delete, and each finishes in its own
 * handler; non-PS4 saves and deletes that succeed start a new search. The _PS4 methods run the
 * same operations on a single virtual file definition, with no list.
 */
using Ralleno.Framework20;
using static Ralleno.Framework20.Profiles;
using static Ralleno.Framework20.UserData;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Once a mode other than None is set, this form takes every input action. The selection is tracked
/// twice: as selectionIndex into savedGames (-1 means New Game or no entry) and as m_xActiveButton,
/// which Accept invokes.
/// </summary>
public class FormSavedGames : MonoBehaviourInputFocus
{
#region Editor

	/// <summary>
	/// Filled by SetSaveAction from the mode: Load, Save or Delete titles, and empty for None.
	/// </summary>
	[SerializeField] private TextMeshProUGUI	titleText;
    /// <summary>
    /// Parent of the New Game button, every save entry and the placeholder; OnInputClick only
    /// forwards clicks from children of this transform.
    /// </summary>
    [SerializeField] private Transform      saveGameList;
    /// <summary>
    /// Used for the New Game button, every save entry and the placeholder; Start and the list code
    /// look for a Button and a TextMeshProUGUI inside it.
    /// </summary>
    [SerializeField] private GameObject     saveGamePrefab;
    /// <summary>
    /// Euler angles applied as the local rotation of every instantiated entry, so they all sit at
    /// the same angle inside the list.
    /// </summary>
    [SerializeField] private Vector3        saveGameListRotation;

#endregion

#region Private Variables    

    /// <summary>
    /// Created once in Start; stays null if the prefab has no Button, and every later use checks
    /// for that.
    /// </summary>
    private Button                  newGameButton;
    /// <summary>
    /// Made lazily the first time a search in Load or Delete mode finds nothing, then only shown or
    /// hidden afterwards.
    /// </summary>
    private GameObject              noResults;

    /// <summary>
    /// Decides the title, what a click on an entry does, whether New Game is visible, and whether
    /// OnInputAction takes input at all.
    /// </summary>
    private SaveAction              currentAction   = SaveAction.None;    
    /// <summary>
    /// Makes sure the search handler is added to UserData.OnSearchCompleted only once, however
    /// often RefreshSearchResults is called.
    /// </summary>
    private bool                    initialized     = false;

    /// <summary>
    /// Buttons for the current search results in display order; selectionIndex indexes into this
    /// list.
    /// </summary>
    private List<Button>            savedGames      = new List<Button>();
    /// <summary>
    /// Raised at the end of each search completion; Update clears it once it has hidden the
    /// spinner.
    /// </summary>
    private bool                    requestLoadingSpinnerStop;
    /// <summary>
    /// Realtime timestamp taken when the spinner is shown. Together with MIN_SAVE_TIME_S it keeps
    /// the spinner up for at least one second.
    /// </summary>
    private float                   loadingSpinnerStartTimeS;
    private const float             MIN_SAVE_TIME_S = 1.0f;
    /// <summary>
    /// Profile from the last completed search, used later by the New Game click and by the save
    /// handler to refresh the list.
    /// </summary>
    private Profile                 searchProfile;
    /// <summary>
    /// Numeric suffix currently being probed for a free save file name.
    /// </summary>
    private int                     newSaveIndex;
    /// <summary>
    /// Non-null only while New Game is probing for a free name; the click handler ignores further
    /// clicks until the probe ends.
    /// </summary>
    private FileDefinition          newSaveFileDefinition;
    /// <summary>
    /// Non-null while a delete is in progress. The mount handlers match incoming files against its
    /// fileName, and the Delete click does nothing while it is set.
    /// </summary>
    private FileDefinition          deleteFileDefinition;
    /// <summary>
    /// Index into savedGames; -1 means New Game or nothing is selected.
    /// </summary>
    private int                     selectionIndex;
   
    /// <summary>
    /// Caps both the number of entries built from results and whether New Game is enabled.
    /// </summary>
    private const int               MAX_SAVE_SLOTS = 6;

    #endregion

    #region Public

    public enum SaveAction
	{
        None,
        Save,
        Load,
        Delete,
    }

    /// <summary>
    /// Changes mode and refreshes the title and the state of New Game. The selection is reset only
    /// when the mode actually changes, so calling this again with the same mode keeps the current
    /// highlight.
    /// </summary>
    public void SetSaveAction(SaveAction saveAction)
    {
        bool actionChanged = currentAction != saveAction;
        currentAction = saveAction;

        switch (currentAction)
        {
            case SaveAction.Load:
                titleText.text = LocalizationManager.L("Load Game");
                break;
            case SaveAction.Save:
                titleText.text = LocalizationManager.L("Save Game");
                break;
            case SaveAction.Delete:
                titleText.text = LocalizationManager.L("Delete Game");
                break;
            default:
                titleText.text = string.Empty;
                break;
        }

        // A new mode starts with nothing selected; the steps below then pick New Game or the first
        // entry.
        if (actionChanged)
        {
            m_xActiveButton	= null;
            selectionIndex	= 0;
        }


        if (newGameButton != null)
        {
            newGameButton.gameObject.SetActive(currentAction == SaveAction.Save);
            // Only the save entries count, not the New Game button or a "No results" entry.
            newGameButton.interactable = (savedGames.Count < MAX_SAVE_SLOTS);

            // Entering Save mode with a free slot puts focus on New Game at index -1, so the first
            // Down moves to entry 0.
            if (actionChanged && newGameButton.gameObject.activeSelf && newGameButton.interactable)
            {
                selectionIndex = -1;
                m_xActiveButton = newGameButton;
                newGameButton.Select();
            }
        }

        // None means the form was left, for example by Back. The entry buttons are destroyed,
        // while the placeholder is only hidden so it can be reused.
        if (currentAction == SaveAction.None)
		{
			for (int i = 0; i < savedGames.Count; i++)
            {
                Destroy(savedGames[i].gameObject);
            }
            savedGames.Clear();
           
            if (noResults != null)
            {
                noResults.SetActive(false);
            }
        }

        // Fallback focus. For example, switching to Load with three entries present selects
        // savedGames[0], which matches the selectionIndex of 0 set above.
        if (actionChanged && m_xActiveButton == null && savedGames.Count > 0)
        {
            m_xActiveButton = savedGames[0];
            m_xActiveButton.Select();
        }
    }

    /// <summary>
    /// The results arrive in UserData_OnSearchCompleted, not here. The pattern is the game file
    /// name followed by "*", which covers the numbered names that New Game creates (name0, name1,
    /// and so on).
    /// </summary>
    public void RefreshSearchResults(Profile profile)
    {
        if (!initialized)
        {
            initialized = true;
            UserData.OnSearchCompleted += UserData_OnSearchCompleted;
        }
        
        UserData.Search(profile, TSaveLoadManager.GAME_FILE_DEFINITION.fileName + "*", TSaveLoadManager.GAME_FILE_DEFINITION);
    }

    /// <summary>
    /// The completion handler is subscribed before SaveGame is called. The spinner and hidden help
    /// icons only appear when SaveGame reports that the request started.
    /// </summary>
    public void SavePS4(Profile profile)
    {
        TSaveLoadManager.OnSaveCompleted += TSaveLoadManager_OnSaveCompleted_PS4;
        FileDefinition fileDefinition = GetNewPS4GameFileDefinition();
        if(TSaveLoadManager.SaveGame(profile, fileDefinition))
        {
            MainGameMenu.me.LoadingSpinner.SetActive(true);
            MainGameMenu.me.HelpIcons.SetActive(false);
        }
    }

    /// <summary>
    /// When a game is running, the load happens only after the player confirms. Answering No just
    /// re-enables menu navigation.
    /// </summary>
    public void LoadPS4(Profile profile)
    {
        if (MainGameMenu.me.m_bGameActive)
        {
            EventQueryResult action_bOK = (bOK) =>
            {
                if (bOK == true)
                {
                    TSaveLoadManager.OnLoadCompleted += TSaveLoadManager_OnLoadCompleted_PS4;
                    FileDefinition fileDefinition = GetNewPS4GameFileDefinition();
                    if (TSaveLoadManager.LoadGame(profile, fileDefinition))
                    {
                        MainGameMenu.me.LoadingSpinner.SetActive(true);
                        MainGameMenu.me.HelpIcons.SetActive(false);
                    }
                }
                else
                {
                    MainGameMenu.me.MainMenu.navigationAllowed = true;
                }
            };

            MainGameMenu.me.mainMenuDialog.Show(LocalizationManager.L("Game in progress"), LocalizationManager.L("UnsavedLoadGameWarningPS4"), LocalizationManager.L("Yes"), LocalizationManager.L("No"), action_bOK);
        }
        else
        {
            TSaveLoadManager.OnLoadCompleted += TSaveLoadManager_OnLoadCompleted_PS4;
            FileDefinition fileDefinition = GetNewPS4GameFileDefinition();
            if (TSaveLoadManager.LoadGame(profile, fileDefinition))
            {
                MainGameMenu.me.LoadingSpinner.SetActive(true);
                MainGameMenu.me.HelpIcons.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Deleting is done in two steps: Mount here, then UserData_OnFileMounted_PS4 deletes the
    /// mounted file. deleteFileDefinition is set before Mount so that handler can recognise the
    /// file by name.
    /// </summary>
    public void DeletePS4(Profile profile)
    {
        MainGameMenu.me.LoadingSpinner.SetActive(true);
        MainGameMenu.me.HelpIcons.SetActive(false);
        loadingSpinnerStartTimeS = Time.realtimeSinceStartup;

        deleteFileDefinition = GetNewPS4GameFileDefinition();
        UserData.OnFileMounted += UserData_OnFileMounted_PS4;
        UserData.Mount(profile, null, deleteFileDefinition);
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Pointer clicks on entries go through the same onClick as Accept. Children of other parents
    /// are ignored.
    /// </summary>
    public void OnInputClick(ButtonImageSwap button)
    {
        if (button.transform.parent == saveGameList)
        {
            button.GetComponent<Button>().onClick.Invoke();
        }
    }

    /// <summary>
    /// Returns true for every action, handled or not, while a mode is active, so other menus get no
    /// input. With None it returns false and the input passes through.
    /// </summary>
    public override bool OnInputAction( EInputAction eAction )
	{
        if (currentAction != SaveAction.None)
        {
            switch (eAction)
            {
                case EInputAction.Up:
                    // Up from the top entry in Save mode moves to New Game if it is enabled. At
                    // index -1 neither branch matches, so Up from New Game does nothing.
                    if (currentAction == SaveAction.Save && selectionIndex == 0)
                    {
                        if (newGameButton != null && newGameButton.interactable)
                        {
                            selectionIndex = -1;
                            m_xActiveButton = newGameButton;
                            newGameButton.Select();
                        }
                    }
                    else if (selectionIndex > 0)
                    {                    
                        selectionIndex--;
                        // Clamps the index in case a refresh made the list shorter. For example,
                        // index 5 with three entries becomes 4, then 2.
                        if (selectionIndex >= savedGames.Count)
                        {
                            selectionIndex = savedGames.Count - 1;
                        }
                        if (selectionIndex >= 0)
                        {
                            m_xActiveButton = savedGames[selectionIndex];
                            m_xActiveButton.Select();
                        }
                    }
                    break;

                case EInputAction.Down:
                    // Down from -1 goes to entry 0 and stops at the last entry. With an empty list
                    // Count-1 is -1, so nothing moves.
                    if (selectionIndex < savedGames.Count - 1)
                    {
                        selectionIndex++;
                        if(selectionIndex >= 0)
                        {
                            m_xActiveButton = savedGames[selectionIndex];
                            m_xActiveButton.Select();
                        }                        
                    }
                    break;

                case EInputAction.Accept:
                    if (m_xActiveButton != null)
                    {
                        // onClick.Invoke calls the listeners directly without checking
                        // interactable, so each listener does its own checks.
                        m_xActiveButton.onClick.Invoke();
                    }
                    break;

                case EInputAction.Back:
                    // Leaving the mode also destroys the entry buttons through SetSaveAction.
                    SetSaveAction(SaveAction.None);
                    break;
            }

            return true;
        }
        return false;
	}

    #endregion

    #region Unity

    /// <summary>
    /// New Game is built once and reused across modes and refreshes; save entries created later are
    /// parented to the same list after it.
    /// </summary>
    void Start()
    { 
        GameObject newBtn = Instantiate(saveGamePrefab);
        newGameButton = newBtn.GetComponent<Button>();

        if (newGameButton != null)
        {
            newBtn.transform.SetParent(saveGameList);
            newBtn.transform.localPosition = Vector3.zero;
            newBtn.transform.localRotation = Quaternion.Euler(saveGameListRotation);
            newBtn.transform.localScale = Vector3.one;
            TextMeshProUGUI nameText = newBtn.GetComponentInChildren<TextMeshProUGUI>();
            if (nameText != null)
            {
                nameText.text = LocalizationManager.L("New Game");    
            }
            
            // Add event
        newGameButton.onClick.AddListener(delegate 
            {
                // The listener repeats the slot check because Accept can invoke it even when the
                // button is not interactable. Probing starts at suffix 0, and
                // UserData_OnFileExists advances it: if name0 and name1 exist, the save goes to
                // name2.
                if (currentAction == SaveAction.Save && newSaveFileDefinition == null && savedGames.Count < MAX_SAVE_SLOTS)
                {
                    MainGameMenu.me.LoadingSpinner.SetActive(true);
                    MainGameMenu.me.HelpIcons.SetActive(false);
                    loadingSpinnerStartTimeS = Time.realtimeSinceStartup;

                    //PS4 save dialog titles
                    newSaveFileDefinition = new FileDefinition(TSaveLoadManager.GAME_FILE_DEFINITION);
                    newSaveFileDefinition.ps4Definition.title = LocalizationManager.L("SaveTitlePS4");
                    newSaveFileDefinition.ps4Definition.subtitle = LocalizationManager.L("SaveSubtitlePS4");
                    newSaveFileDefinition.ps4Definition.detail = LocalizationManager.L("SaveDescriptionPS4");

                    //Attempt to find empty file to use
                    newSaveIndex = 0;
                    newSaveFileDefinition.fileName = TSaveLoadManager.GAME_FILE_DEFINITION.fileName + newSaveIndex;
                    UserData.OnFileExists += UserData_OnFileExists;
                    // Uses the profile from the last completed search, so a search has to have
                    // finished before New Game can be used.
                    UserData.Exists(searchProfile, null, newSaveFileDefinition);                    
                }
            });

            
            
            // Visible only in Save mode, and enabled only while there are fewer than six entries.
            newBtn.SetActive(currentAction == SaveAction.Save);
            
            newGameButton.interactable = (savedGames.Count < MAX_SAVE_SLOTS);
        }
        else
        {
            // Without a Button there is no New Game option; newGameButton stays null and every
            // later check skips it.
            Destroy(newBtn);
        }
    }

    /// <summary>
    /// Hides the spinner no earlier than MIN_SAVE_TIME_S after loadingSpinnerStartTimeS. For
    /// example, if the spinner started at 10.2s and the search ended at 10.5s, it is hidden on the
    /// first frame at or after 11.2s.
    /// </summary>
    private void Update()
    {
        if (requestLoadingSpinnerStop && Time.realtimeSinceStartup >= loadingSpinnerStartTimeS + MIN_SAVE_TIME_S)
        {
            requestLoadingSpinnerStop = false;
            MainGameMenu.me.LoadingSpinner.SetActive(false);
            MainGameMenu.me.HelpIcons.SetActive(true);
        }
    }

    /// <summary>
    /// Every PS4 save, load and delete uses a definition built here from the virtual game file
    /// definition, with the localized text for the save dialog set on it.
    /// </summary>
    private FileDefinition GetNewPS4GameFileDefinition()
    {
        //PS4 save dialog titles
        FileDefinition fileDefinition = new FileDefinition(TSaveLoadManager.VIRTUAL_GAME_FILE_DEFINITION);
        fileDefinition.ps4Definition.title = LocalizationManager.L("SaveTitlePS4");
        fileDefinition.ps4Definition.subtitle = LocalizationManager.L("SaveSubtitlePS4");
        fileDefinition.ps4Definition.detail = LocalizationManager.L("SaveDescriptionPS4");

        return fileDefinition;
    }

    #endregion

    #region Framework

    /// <summary>
    /// Rebuilds the list from scratch on every completion, whether it succeeded or failed. At the
    /// end it asks Update to hide the spinner and re-enables menu navigation.
    /// </summary>
    private void UserData_OnSearchCompleted(Profile profile, string searchQuery, List<SearchResult> searchResults, Result result)
    {
        //Destroy old save entries
        for (int i = 0; i < savedGames.Count; i++)
        {
            Destroy(savedGames[i].gameObject);
        }
        savedGames.Clear();

        // Stored so that New Game and a finished save search with the same profile.
        searchProfile = profile;

        if (result.IsSuccess())
        {
            // The results go to the main menu in every mode, before any entries are built.
            MainGameMenu.me.SetBestContinueGame(searchResults);

            if (newGameButton != null)
            {
                newGameButton.gameObject.SetActive(currentAction == SaveAction.Save);
                // This check uses the result count, while SetSaveAction and Start use the save
                // entries.
                newGameButton.interactable = (searchResults == null || searchResults.Count < MAX_SAVE_SLOTS);
            }

            //Repopulate with current save entries
            if (searchResults != null && searchResults.Count > 0)
            {
                // Keeps the remembered selection in range. For example, index 4 with three results
                // becomes 2, and that entry is selected again when it is built below.
                if (selectionIndex >= searchResults.Count)
                {
                    selectionIndex = searchResults.Count - 1;
                }

                if (noResults != null)
                {
                    noResults.SetActive(false);
                }

                // Entries are built only for the first six results, in the order the search
                // returned them.
                for (int i = 0; i < searchResults.Count && i < MAX_SAVE_SLOTS; i++)
                {
                    SearchResult searchResult = searchResults[i];

                    //PS4 save dialog titles
                    searchResult.fileDefinition.ps4Definition.title = LocalizationManager.L("SaveTitlePS4");
                    searchResult.fileDefinition.ps4Definition.subtitle = LocalizationManager.L("SaveSubtitlePS4");
                    searchResult.fileDefinition.ps4Definition.detail = LocalizationManager.L("SaveDescriptionPS4");

                    GameObject savedGameBtn = Instantiate(saveGamePrefab);
                    savedGameBtn.transform.SetParent(saveGameList);
                    savedGameBtn.transform.localPosition = Vector3.zero;
                    savedGameBtn.transform.localRotation = Quaternion.Euler(saveGameListRotation);
                    savedGameBtn.transform.localScale = Vector3.one;
                    TextMeshProUGUI nameText = savedGameBtn.GetComponentInChildren<TextMeshProUGUI>();
                    if (nameText != null)
                    {
                        //Format options: https://msdn.microsoft.com/en-us/library/8kb3ddd4(v=vs.110).aspx
                        nameText.text = searchResult.fileDateTime.ToLocalTime().ToString();
                    }

                    Button button = savedGameBtn.GetComponent<Button>();
                    savedGames.Add(button);

                    // Highlights the entry at the remembered index again as soon as it is created.
                    if(selectionIndex == i)
                    {
                        m_xActiveButton = button;
                        button.Select();
                    }

                    // Add event
                    button.onClick.AddListener(delegate
                    {
                        // Each closure captures its own searchResult and profile. Which branch
                        // runs depends on currentAction at click time, not on the mode when the
                        // entry was built.
                        switch (currentAction)
                        {
                            case FormSavedGames.SaveAction.Load:
                                // Loading over a running game asks for confirmation first;
                                // answering No starts nothing.
                                if (MainGameMenu.me.m_bGameActive)
                                {
                                    EventQueryResult action_bOK = (bOK) =>
                                    {
                                        if (bOK == true)
                                        {
                                            TSaveLoadManager.OnLoadCompleted += TSaveLoadManager_OnLoadCompleted;
                                            if (TSaveLoadManager.LoadGame(profile, searchResult.fileDefinition))
                                            {
                                                MainGameMenu.me.LoadingSpinner.SetActive(true);
                                                MainGameMenu.me.HelpIcons.SetActive(false);
                                                loadingSpinnerStartTimeS = Time.realtimeSinceStartup;
                                            }
                                        }
                                    };

                                    MainGameMenu.me.mainMenuDialog.Show(LocalizationManager.L("Game in progress"), LocalizationManager.L("UnsavedLoadGameWarning"), LocalizationManager.L("Yes"), LocalizationManager.L("No"), action_bOK);
                                }
                                else
                                {
                                    TSaveLoadManager.OnLoadCompleted += TSaveLoadManager_OnLoadCompleted;
                                    if (TSaveLoadManager.LoadGame(profile, searchResult.fileDefinition))
                                    {
                                        MainGameMenu.me.LoadingSpinner.SetActive(true);
                                        MainGameMenu.me.HelpIcons.SetActive(false);
                                        loadingSpinnerStartTimeS = Time.realtimeSinceStartup;
                                    }
                                }
                                break;

                            case FormSavedGames.SaveAction.Save:

                                //Ask if they're sure they want to overwrite
                                EventQueryResult overwriteAccept_bOK = (bOK) =>
                                {
                                    if (bOK == true)
                                    {
                                        // Overwrites this entry's file. On success
                                        // TSaveLoadManager_OnSaveCompleted refreshes the list.
                                        TSaveLoadManager.OnSaveCompleted += TSaveLoadManager_OnSaveCompleted;
                                        if (TSaveLoadManager.SaveGame(profile, searchResult.fileDefinition))
                                        {
                                            MainGameMenu.me.LoadingSpinner.SetActive(true);
                                            MainGameMenu.me.HelpIcons.SetActive(false);
                                            loadingSpinnerStartTimeS = Time.realtimeSinceStartup;
                                        }
                                    }
                                };

                                MainGameMenu.me.mainMenuDialog.Show(LocalizationManager.L("Save Game"), LocalizationManager.L("Overwrite existing save game?"), LocalizationManager.L("Yes"), LocalizationManager.L("No"), overwriteAccept_bOK);
                                break;

                            case FormSavedGames.SaveAction.Delete:

                                //Ask if they're sure they want to delete
                                if (deleteFileDefinition == null)
                                {
                                    EventQueryResult deleteAccept_bOK = (bOK) =>
                                    {
                                        if (bOK == true)
                                        {
                                            MainGameMenu.me.LoadingSpinner.SetActive(true);
                                            MainGameMenu.me.HelpIcons.SetActive(false);
                                            loadingSpinnerStartTimeS = Time.realtimeSinceStartup;

                                            // Set before Mount so UserData_OnFileMounted can tell
                                            // this file apart from other mount events.
                                            deleteFileDefinition = searchResult.fileDefinition;
                                            UserData.OnFileMounted += UserData_OnFileMounted;
                                            UserData.Mount(profile, null, deleteFileDefinition);
                                        }
                                    };

                                    MainGameMenu.me.mainMenuDialog.Show(LocalizationManager.L("Delete Game"), LocalizationManager.L("Are you sure you want to delete this game?"), LocalizationManager.L("Yes"), LocalizationManager.L("No"), deleteAccept_bOK);
                                }
                                break;
                        }                        
                    });
                }
            }
            else if (currentAction != SaveAction.Save)
            {
                if (noResults == null)
                {
                    //Create a fake save game entry
                    noResults = Instantiate(saveGamePrefab);
                    noResults.transform.SetParent(saveGameList);
                    noResults.transform.localPosition = Vector3.zero;
                    noResults.transform.localRotation = Quaternion.Euler(saveGameListRotation);
                    noResults.transform.localScale = Vector3.one;
                    TextMeshProUGUI nameText = noResults.GetComponentInChildren<TextMeshProUGUI>();
                    if (nameText != null)
                    {
                        nameText.text = LocalizationManager.L("No results");
                    }
                    Button button = noResults.GetComponent<Button>();
                    if (button != null)
                    {
                        // The placeholder is disabled and never added to savedGames, so navigation
                        // cannot reach it.
                        button.interactable = false;
                    }
                }
                noResults.SetActive(true);
                selectionIndex = -1;
            }
            else
            {
                if (noResults != null)
                {
                    noResults.SetActive(false);
                }
                selectionIndex = -1;
            }
        }
        else
        {
            // A failed search is shown the same way as an empty one.
            if(currentAction != SaveAction.Save)
            {
                if (noResults == null)
                {
                    //Create a fake save game entry
                    noResults = Instantiate(saveGamePrefab);
                    noResults.transform.SetParent(saveGameList);
                    noResults.transform.localPosition = Vector3.zero;
                    noResults.transform.localRotation = Quaternion.Euler(saveGameListRotation);
                    noResults.transform.localScale = Vector3.one;
                    TextMeshProUGUI nameText = noResults.GetComponentInChildren<TextMeshProUGUI>();
                    if (nameText != null)
                    {
                        nameText.text = LocalizationManager.L("No results");
                    }
                    Button button = noResults.GetComponent<Button>();
                    if (button != null)
                    {
                        button.interactable = false;
                    }
                }
                noResults.SetActive(true);
                selectionIndex = -1;
            }
            else
            {
                if (noResults != null)
                {
                    noResults.SetActive(false);
                }
                selectionIndex = -1;
            }
        }

        // When the rebuild leaves nothing selected, focus passes to New Game, and Accept then goes
        // to its listener.
        if (selectionIndex == -1 && m_xActiveButton != newGameButton && newGameButton != null)
        {
            m_xActiveButton = newGameButton;
            newGameButton.Select();
        }

        // The search does not record a start time, so the minimum display time counts from
        // whichever operation last showed the spinner.
        requestLoadingSpinnerStop = true;
        MainGameMenu.me.MainMenu.navigationAllowed = true;
    }

    /// <summary>
    /// Detaches itself first so it runs once per load request. On success MainGameMenu.LoadGame
    /// takes over. On failure the spinner is hidden only after the error dialog is dismissed.
    /// </summary>
    private void TSaveLoadManager_OnLoadCompleted(bool success)
    {
        TSaveLoadManager.OnLoadCompleted -= TSaveLoadManager_OnLoadCompleted;
        if (success)
        {
            MainGameMenu.me.LoadingSpinner.SetActive(false);
            MainGameMenu.me.LoadGame();
        }
        else
        {
            EventQueryResult action_bOK = (bOK) =>
            {
                MainGameMenu.me.LoadingSpinner.SetActive(false);
                MainGameMenu.me.HelpIcons.SetActive(true);
            };

            MainGameMenu.me.mainMenuDialog.Show(LocalizationManager.L("Load Error"), LocalizationManager.L("Loading failed"), LocalizationManager.L("OK"), null, action_bOK);
        }
    }

    /// <summary>
    /// On success the refresh leads to a new search, which stops the spinner through Update, and
    /// then Statistics.Save runs. On failure the spinner stays until the error dialog is closed.
    /// </summary>
    private void TSaveLoadManager_OnSaveCompleted(bool success)
    {
        TSaveLoadManager.OnSaveCompleted -= TSaveLoadManager_OnSaveCompleted;

        if (success)
        {
            RefreshSearchResults(searchProfile);
			Statistics.Save();
        }
        else
        {
            EventQueryResult action_bOK = (bOK) =>
            {
                MainGameMenu.me.LoadingSpinner.SetActive(false);
                MainGameMenu.me.HelpIcons.SetActive(true);
            };

            MainGameMenu.me.mainMenuDialog.Show(LocalizationManager.L("Save Error"), LocalizationManager.L("Saving failed"), LocalizationManager.L("OK"), null, action_bOK);
        }
    }


    /// <summary>
    /// OnFileMounted can report other files. This handler ignores them and stays subscribed until
    /// the file it is waiting for arrives; the delete then finishes in
    /// UserDataFile_OnDeleteCompleted.
    /// </summary>
    private void UserData_OnFileMounted(File file, Result result)
    {
        if (deleteFileDefinition != null && file.filename == deleteFileDefinition.fileName)
        {
            UserData.OnFileMounted -= UserData_OnFileMounted;
            if (result.IsSuccess())
            {
                file.OnDeleteCompleted += UserDataFile_OnDeleteCompleted;
                file.Delete();
            }
            else
            {
                // Clearing this lets the Delete click accept a new request.
                deleteFileDefinition = null;

                EventQueryResult action_bOK = (bOK) =>
                {
                    MainGameMenu.me.LoadingSpinner.SetActive(false);
                    MainGameMenu.me.HelpIcons.SetActive(true);
                };

                MainGameMenu.me.mainMenuDialog.Show(LocalizationManager.L("Delete Error"), LocalizationManager.L("Deleting failed"), LocalizationManager.L("OK"), null, action_bOK);
            }
        }
    }

    /// <summary>
    /// Any failure result is taken to mean the probed name is free: the handler detaches, saves to
    /// that name, and clears newSaveFileDefinition so New Game works again. While names are taken
    /// it stays subscribed and probes the next suffix.
    /// </summary>
    private void UserData_OnFileExists(Profile profile, FileDefinition fileDefinition, Result result)
    {
        if(result.IsFailure())
        {
            UserData.OnFileExists -= UserData_OnFileExists;

            //Empty file slot found that we can use
            TSaveLoadManager.OnSaveCompleted += TSaveLoadManager_OnSaveCompleted;
            TSaveLoadManager.SaveGame(profile, newSaveFileDefinition);
            newSaveFileDefinition = null;
        }
        else
        {
            //File name is still in use, so rename the name and look for another
            newSaveIndex++;
            newSaveFileDefinition.fileName = TSaveLoadManager.GAME_FILE_DEFINITION.fileName + newSaveIndex;
            UserData.Exists(profile, null, newSaveFileDefinition);
        }
    }

    /// <summary>
    /// Clears the pending delete and unmounts the file whatever the result. On success it refreshes
    /// with the file's owner, which rebuilds the list and stops the spinner.
    /// </summary>
    private void UserDataFile_OnDeleteCompleted(File file, Result result)
    {
        deleteFileDefinition = null;
        file.Unmount();

        if (result.IsSuccess())
        {
            RefreshSearchResults(file.owner);
        }
        else
        {
            EventQueryResult action_bOK = (bOK) =>
            {
                MainGameMenu.me.LoadingSpinner.SetActive(false);
                MainGameMenu.me.HelpIcons.SetActive(true);
            };

            MainGameMenu.me.mainMenuDialog.Show(LocalizationManager.L("Delete Error"), LocalizationManager.L("Deleting failed"), LocalizationManager.L("OK"), null, action_bOK);
            
        }
    }

    #endregion

    #region PS4

    /// <summary>
    /// Hides the spinner at once, with no minimum display time. Help icons come back only on
    /// failure, because on success MainGameMenu.LoadGame takes over.
    /// </summary>
    private void TSaveLoadManager_OnLoadCompleted_PS4(bool success)
    {
        TSaveLoadManager.OnLoadCompleted -= TSaveLoadManager_OnLoadCompleted_PS4;

        MainGameMenu.me.MainMenu.navigationAllowed = true;

        MainGameMenu.me.LoadingSpinner.SetActive(false);
        if (success)
        {
            MainGameMenu.me.LoadGame();
        }
        else
        {
            MainGameMenu.me.HelpIcons.SetActive(true);
        }
    }

    /// <summary>
    /// There is no list to refresh on the PS4 path, so the UI is restored right away and statistics
    /// are saved only if the save succeeded.
    /// </summary>
    private void TSaveLoadManager_OnSaveCompleted_PS4(bool success)
    {
        TSaveLoadManager.OnSaveCompleted -= TSaveLoadManager_OnSaveCompleted_PS4;

        MainGameMenu.me.MainMenu.navigationAllowed = true;

        MainGameMenu.me.LoadingSpinner.SetActive(false);
        MainGameMenu.me.HelpIcons.SetActive(true);

        if (success)
        {
            Statistics.Save();
        }
    }


    /// <summary>
    /// Same flow as UserData_OnFileMounted, except that on failure menu navigation is also
    /// re-enabled, because no search will follow to do it.
    /// </summary>
    private void UserData_OnFileMounted_PS4(File file, Result result)
    {
        if(deleteFileDefinition != null && file.filename == deleteFileDefinition.fileName)
        {
            UserData.OnFileMounted -= UserData_OnFileMounted_PS4;

            if (result.IsSuccess())
            {
                file.OnDeleteCompleted += UserDataFile_OnDeleteCompleted_PS4;
                file.Delete();
            }
            else
            {
                deleteFileDefinition = null;

                MainGameMenu.me.MainMenu.navigationAllowed = true;

                EventQueryResult action_bOK = (bOK) =>
                {
                    MainGameMenu.me.LoadingSpinner.SetActive(false);
                    MainGameMenu.me.HelpIcons.SetActive(true);
                };

                MainGameMenu.me.mainMenuDialog.Show(LocalizationManager.L("Delete Error"), LocalizationManager.L("Deleting failed"), LocalizationManager.L("OK"), null, action_bOK);
            }
        }
    }
        
    /// <summary>
    /// Restores the spinner, help icons and navigation the same way whatever the result, and starts
    /// no refresh.
    /// </summary>
    private void UserDataFile_OnDeleteCompleted_PS4(File file, Result result)
    {
        deleteFileDefinition = null;
        file.Unmount();

        MainGameMenu.me.LoadingSpinner.SetActive(false);
        MainGameMenu.me.HelpIcons.SetActive(true);
        MainGameMenu.me.MainMenu.navigationAllowed = true;
    }

    #endregion
}
