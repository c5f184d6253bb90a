using System;
using System.Runtime.Serialization;

/// <summary>
/// Tutorial tasks data.
/// </summary>
[Serializable, DataContract]
public struct TasksTutorialData
{
    /// <summary>
    /// Value true if task is reassiged in task manager; otherwise, false.
    /// </summary>
    [DataMember]
    public Boolean taskAvailable;
}
