using System;
using System.Collections.Generic;

/// <summary>
/// Ground crew aerodrome vehicle manager save file data.
/// </summary>
[Serializable]
public struct VehicleManagerData
{
    /// <summary>
    /// Data structure version. To manage the data format changes.
    /// </summary>
    public Int32 version;
    /// <summary>
    /// Ground vehicle guids in the list.
    /// </summary>
    public List<String> vehicleGuids;
    /// <summary>
    /// Ground vehicle available to be assigned guids in the list.
    /// </summary>
    public List<String> availableGuids;
}
