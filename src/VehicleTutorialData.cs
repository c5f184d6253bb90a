using System;
using System.Runtime.Serialization;

/// <summary>
/// Vehicle tutorial save data.
/// </summary>
[Serializable, DataContract]
public struct VehicleTutorialData
{
    /// <summary>
    /// Tutorial progress step; its meaning depends on the tutorial code reading it.
    /// </summary>
    [DataMember]
    public Int32 state;
}
