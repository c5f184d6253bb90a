using System;
using System.Runtime.Serialization;

/// <summary>
/// Serialized tutorial unit save data.
/// </summary>
[Serializable, DataContract, KnownType(typeof(GameGoalsTutorialData)), KnownType(typeof(ControlsTutorialData)), KnownType(typeof(HQTutorialData)), KnownType(typeof(TasksTutorialData)), KnownType(typeof(PersonnelTutorialData)), KnownType(typeof(TaskTypeTutorialData)), KnownType(typeof(VehicleTutorialData))]
public struct TutorialData
{
    /// <summary>
    /// The tutorial unti type identifier.
    /// </summary>
    [DataMember]
    public String guid;
    /// <summary>
    /// Value true if the tutorial unit is started; otherwise, false.
    /// </summary>
    [DataMember]
    public Boolean started;
    /// <summary>
    /// Value true if the tutorial unit is complete; otherwise, false.
    /// </summary>
    [DataMember]
    public Boolean complete;
    /// <summary>
    /// The tutorial instancing serialized data.
    /// </summary>
    [DataMember]
    public object data;
}
