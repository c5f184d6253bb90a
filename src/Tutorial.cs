using UnityEngine;

/// <summary>
/// Base class to be inherited by all tutorial sequences.
/// </summary>
public abstract class Tutorial : MonoBehaviour, ILink
{
    /// <summary>
    /// Whether the tutorial has started.
    /// </summary>
    protected bool started = false;

    /// <summary>
    /// Whether the tutorial has been completed.
    /// </summary>
    protected bool complete = false;

    /// <summary>
    /// Link identifier.
    /// </summary>
    [SerializeField]
    private TLinkId linkID = new TLinkId();

    /// <summary>
    /// Gets the identifier.
    /// </summary>
    /// <returns>Link identifier.</returns>
    public TLinkId GetId()
    {
        return linkID;
    }

    /// <summary>
    /// Sets the identifier.
    /// </summary>
    /// <param name="linkID">Link identifier.</param>
    public void SetId(TLinkId linkID)
    {
        // Fields are copied into the existing instance instead of replacing it, so the stored
        // reference stays the same.
        this.linkID.m_sType = linkID.m_sType;
        this.linkID.m_sId = linkID.m_sId;
    }

    /// <summary>
    /// Check whether the tutorial is in a state where the player could be working.
    /// </summary>
    /// <returns><c>true</c> if the player could be working; otherwise, <c>false</c>.</returns>
    virtual public bool IsActive()
    {
        // Inactive both before start and after completion; overrides may use another completion
        // flag.
        return started && !complete;
    }

    /// <summary>
    /// Check whether the tutorial is in a state where it can never become active again.
    /// </summary>
    /// <returns><c>true</c> if the tutorial can no longer become active; otherwise, <c>false</c>.</returns>
    virtual public bool Complete()
    {
        return complete;
    }

    /// <summary>
    /// Returns whether a hint should be displayed.
    /// </summary>
    /// <returns><c>true</c> if the hint should be displayed; otherwise, <c>false</c>.</returns>
    virtual public bool ShowHint()
    {
        return false;
    }

    /// <summary>
    /// Updates the hint.
    /// </summary>
    /// <param name="formTutorialHint">Form tutorial hint.</param>
    virtual public void UpdateHint(FormTutorialTooltip formTutorialHint)
    {
    }


    /// <summary>
    /// Gets the form button count.
    /// </summary>
    /// <returns>The form button count.</returns>
    virtual public int GetFormButtonCount()
    {
        return 0;
    }

    /// <summary>
    /// Gets the form position.
    /// </summary>
    /// <returns>The form position.</returns>
    virtual public ETutorialPosition GetFormPosition()
    {
        return ETutorialPosition.CenterLeft;
    }

    /// <summary>
    /// Gets the form's arrow position.
    /// </summary>
    /// <returns>The arrow position.</returns>
    virtual public ETutorialArrowPosition GetArrowPosition()
    {
        return ETutorialArrowPosition.Left;
    }

    /// <summary>
    /// Gets a value indicating whether the form blocks input.
    /// </summary>
    /// <returns><c>true</c> if blocks input; otherwise, <c>false</c>.</returns>
    virtual public bool GetFormBlockInput()
    {
        return false;
    }

    /// <summary>
    /// Gets the form title.
    /// </summary>
    /// <returns>The form title.</returns>
    abstract public string GetFormTitle();

    /// <summary>
    /// Gets the form description.
    /// </summary>
    /// <returns>The form description.</returns>
    abstract public string GetFormDescription();

    /// <summary>
    /// Called by the yes form button.
    /// </summary>
    virtual public void OnFormYesButton()
    {
    }
    
    /// <summary>
    /// Called by the no form button.
    /// </summary>
    virtual public void OnFormNoButton()
    {
    }
    
    /// <summary>
    /// Called by the ok form button.
    /// </summary>
    virtual public void OnFormOkButton()
    {
    }
    
    /// <summary>
    /// Called when the form gets hidden.
    /// </summary>
    virtual public void OnFormHide()
    {
    }

    /// <summary>
    /// Starts the tutorial.
    /// </summary>
    abstract public void StartTutorial();

    /// <summary>
    /// Called to initialize data.
    /// </summary>
    virtual protected void Start()
    {
    }

    /// <summary>
    /// Called per-frame
    /// </summary>
    virtual protected void Update()
    {
    }

    /// <summary>
    /// Loads the data.
    /// </summary>
    /// <param name="tutorialData">Tutorial data.</param>
    virtual public void LoadData(TutorialData tutorialData)
    {
        // Only the id is restored; the stored type is left as it is.
        linkID.m_sId = tutorialData.guid;
        started = tutorialData.started;
        complete = tutorialData.complete;
    }

    /// <summary>
    /// Links the data.
    /// </summary>
    /// <param name="gameState">Game state.</param>
    /// <param name="tutorialData">Tutorial data.</param>
    virtual public void LinkData(TGameState gameState, TutorialData tutorialData)
    {
    }

    /// <summary>
    /// Gets the save data.
    /// </summary>
    /// <returns>The save data.</returns>
    virtual public TutorialData GetSaveData()
    {
        return new TutorialData
        {
            guid = linkID.m_sId,
            started = started,
            complete = complete,
        };
    }
}
