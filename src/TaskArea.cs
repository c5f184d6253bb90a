using UnityEngine;

/// <summary>
/// Groups the ActionArea children of this object; GetArea always picks the first one found.
/// </summary>
public class TaskArea : MonoBehaviour
{
    [HideInInspector]
    public ActionArea[] m_axActionArea = null;

    public ETaskAreaAssignment Assignment = ETaskAreaAssignment.Random;

    void Start()
    {
        // Getting Action Area scripts
        m_axActionArea = this.GetComponentsInChildren<ActionArea>();

        // The need should never arise, but just in case... currently, I can't think of an instance where this would happen under normal usage.
        if (m_axActionArea.Length == 0)
            Debug.LogError("TaskArea object has no ActionArea objects.", this);

        // Every action area starts with no flight assigned.
        foreach (ActionArea xActionArea in m_axActionArea)
        {
            xActionArea.UnassignFlight();
        }
    }

    /// <summary>
    /// Returns null before Start has filled the array? No: returns null when the group has no
    /// ActionArea children.
    /// </summary>
    public ActionArea GetArea()
    {
        if (m_axActionArea.Length == 0)
        {
            return null;
        }

        return m_axActionArea[0];
    }
}
