using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Work callback data save for Baggerloader.
/// </summary>
[DataContract, KnownType(typeof(LoaderTaskData)), Serializable]
public struct TaskWorkBaggageLoaderData
{
    /// <summary>
    /// Data structure version. To manage the data format changes.
    /// </summary>
    [DataMember]
    public Int32 version;
    /// <summary>
    /// The task identifer.
    /// </summary>
    [DataMember]
    public String guid;
    /// <summary>
    /// Value true if whether the vehicle independency is required; otherwise, false.
    /// </summary>
    [DataMember]
    public Boolean needControl;
    /// <summary>
    /// The total task time.
    /// </summary>
    [DataMember]
    public Single time;
    /// <summary>
    /// The current task duration.
    /// </summary>
    [DataMember]
    public Single duration;
    /// <summary>
    /// The baggerloader vehicle instancing tasks.
    /// </summary>
    [DataMember]
    public List<LoaderTaskData> tasks;
    /// <summary>
    /// The baggerloader vehicle identifier.
    /// </summary>
    [DataMember]
    public String vehicleGuid;
}
