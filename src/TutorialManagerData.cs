using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// Tutorial manager save data.
/// </summary>
[Serializable, DataContract]
public struct TutorialManagerData
{
    /// <summary>
    /// Value true if the tutorial manager and it belonging tutorial units are active; otherwise, false..
    /// </summary>
    [DataMember]
    public Boolean tutorialsActive;
    /// <summary>
    /// The tutorial units data list.
    /// </summary>
    [DataMember]
    public List<TutorialData> tutorials;
}
