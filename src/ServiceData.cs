using System;

/// <summary>
/// Ground crew service category save data.
/// </summary>
[Serializable]
public struct ServiceData
{
    /// <summary>
    /// Data structure version. To manage the data format changes.
    /// </summary>
    public Int32 version;
    /// <summary>
    /// The type player game service data identifier. It has to match with StateDataManager.SERVICE_GUID constant value.
    /// </summary>
    public String guid;
    /// <summary>
    /// The player game service save data.
    /// </summary>
    public GameServiceData gameService;
    /// <summary>
    /// The ground crew personnel building update save data.
    /// </summary>
    public BuildingUpgradeData personnelUpdate;
    /// <summary>
    /// The ground crew workhop building update save data.
    /// </summary>
    public BuildingUpgradeData workshopUpdate;
    /// <summary>
    /// The ground crew lift building update save data.
    /// </summary>
    public BuildingUpgradeData liftUpdate;
    /// <summary>
    /// Value true if the service is enabled or unlocked; otherwise, false when locked.
    /// </summary>
    public Boolean enable;
}
