using UnityEngine;

public class Form : MonoBehaviour
{
    /// <summary>
    /// Is this form shown?
    /// </summary>
    [HideInInspector]
    public bool m_bShown = false;

    /// <summary>
    /// Is this form initialized?
    /// </summary>
    [HideInInspector]
    public bool m_bInitialized = false;

    public virtual void OnInitialize()
    {
    }

    /// <summary>
    /// Initializes the form.
    /// </summary>
    public void Initialize()
    {
        // Guard makes Initialize idempotent; OnInitialize runs at most once per form, even if
        // Initialize is called again.
        if (m_bInitialized) return;

        // The flag is set before OnInitialize so a re-entrant Initialize call from the override
        // returns at once.
        m_bInitialized = true;
        OnInitialize();
    }
}
