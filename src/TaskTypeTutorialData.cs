using System;
using System.Runtime.Serialization;

/// <summary>
/// Task type tutorial save data.
/// </summary>
[Serializable, DataContract]
public struct TaskTypeTutorialData
{
    /// <summary>
    /// Activates super bypass for complete task if a panel is awaiting to appear. Complete all missing requiremets and then jump to the next state.
    /// </summary>
    [DataMember]
    public Boolean completeMissingRequirements;
    /// <summary>
    /// Continue when a new vehicle is assigned in the level.
    /// </summary>
    [DataMember]
    public Boolean vehicleAssigned;
    /// <summary>
    /// Value true if the active vehicle reached to the main task; otherwise, false.
    /// </summary>
    [DataMember]
    public Boolean mainTaskReached;
    /// <summary>
    /// Value true if the lastly assigned flight is finished; otherwise, false.
    /// </summary>
    [DataMember]
    public Boolean mainTaskFinished;
    /// <summary>
    /// The Task data Guid.
    /// </summary>
    [DataMember]
    public String flightTaskGuid;
}
