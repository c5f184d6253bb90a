using System;
using Ralleno.UI;
using UnityEngine;

/// <summary>
/// One level of upgrade, show or hide some objects based on if current level is at or higher than this level.
/// </summary>
[Serializable]
public class TBuildingUpgradeLevel
{
    /// <summary>
    /// Activate when upgrade is active
    /// </summary>
    public Transform Show;

    /// <summary>
    /// Deactivate when upgrade is active
    /// </summary>
    public Transform Hide;

    /// <summary>
    /// How many upgrades needed to activate this level
    /// </summary>
    public int RequiredLevel;
    /// <summary>
    /// Value of given upgrade
    /// </summary>
    public float Value;
    /// <summary>
    /// Price of given upgrade
    /// </summary>
    public float Price = 10000;

    /// <summary>
    /// Tool tip summary
    /// </summary>
    public string ToolTipText = string.Empty;

    /// <summary>
    /// Show/Hide objects for this upgrade level
    /// </summary>
    /// <param name="bActive">Whether this upgrade level is active</param>
    public void Update(bool bActive)
    {
        // Show and Hide are both optional; a null slot is skipped so a level may only show or only
        // hide.
        if (Show != null)
            Show.gameObject.SetActive(bActive);
        
        // Hide gets the opposite state, so an active level switches off what it replaces and an
        // inactive level restores it.
        if (Hide != null)
            Hide.gameObject.SetActive(!bActive);
    }
}
