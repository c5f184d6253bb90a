using System;

/// <summary>
/// Save data task related informations.
/// </summary>
[Serializable]
public struct VehicleTaskData
{
    /// <summary>
    /// Data structure version. To manage the data format changes.
    /// </summary>
    public Int32 version;
    /// <summary>
    /// Value true if a task is active; otherwise, false.
    /// </summary>
    public Boolean active;
    /// <summary>
    /// The associated task identifier.
    /// </summary>
    public String task;
    /// <summary>
    /// The remaining task time.
    /// </summary>
    public Single time;
    /// <summary>
    /// The task work duration.
    /// </summary>
    public Single duration;
    /// <summary>
    /// The last time the task was processed.
    /// </summary>
    public DateTime lastUpdate;
    /// <summary>
    /// The associated upgrade name.
    /// </summary>
    public String upgradeName;
    /// <summary>
    /// Whether the task requirements were met when the data was saved.
    /// </summary>
    public Boolean requirementsValid;
    /// <summary>
    /// Text describing the task requirements, stored alongside requirementsValid for display after
    /// loading.
    /// </summary>
    public String requirementsInfo;
    /// <summary>
    /// The Task data Guid.
    /// </summary>
    public String flightTaskGuid;
}
