using System;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Vehicle switch save data.
/// </summary>
[DataContract, KnownType(typeof(SkeletonModifierData)), Serializable]
public struct VehicleSwitchData
{
    /// <summary>
    /// Data structure version. To manage the data format changes.
    /// </summary>
    [DataMember]
    public Int32 version;
    /// <summary>
    /// The vehicle switch identifin identifier.
    /// </summary>
    [DataMember]
    public String guid;
    /// <summary>
    /// The source identifier
    /// </summary>
    [DataMember]
    public String sourceGuid;
    /// <summary>
    /// The skeleton modifier's vehicle identifier.
    /// </summary>
    [DataMember]
    public String vehicleGuid;
    /// <summary>
    /// The vehicle switch object containing skeleton modifier information.
    /// </summary>
    [DataMember]
    public object data;
}
