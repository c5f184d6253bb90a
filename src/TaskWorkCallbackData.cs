using System;
using System.Runtime.Serialization;

/// <summary>
/// Work callback save data.
/// </summary>
[DataContract, KnownType(typeof(LoaderTaskData)), KnownType(typeof(TaskWorkBaggageLoaderData)), Serializable]
public struct TaskWorkCallbackData
{
    /// <summary>
    /// Data structure version. To manage the data format changes.
    /// </summary>
    [DataMember]
    public Int32 version;
    /// <summary>
    /// The work callback data identifier.
    /// </summary>
    [DataMember]
    public String guid;
    /// <summary>
    /// Work callback data serialized custom task work data.
    /// </summary>
    [DataMember]
    public Object data;
}
