using System;

/// <summary>
/// Ground crew vehicle upgrade manager unit upgrade save data.
/// </summary>
[Serializable]
public struct VehicleUpgradeData
{
    /// <summary>
    /// Data structure version. To manage the data format changes.
    /// </summary>
    public Int32 version;
    /// <summary>
    /// The upgrade unit identifier.
    /// </summary>
    public String name;
    /// <summary>
    /// Upgradeable vehicle's upgrade level.
    /// </summary>
    public Int32 level;
    /// <summary>
    /// Maximum possible to upgrade level of a vehicle atribute.
    /// </summary>
    public Int32 maxLevel;
    /// <summary>
    /// Vehicle upgrade price for next level.
    /// </summary>
    public Single nextLevelPrice;
    /// <summary>
    /// Vehicle upgrade duration in seconds.
    /// </summary>
    public Single upgradeTime;
}
