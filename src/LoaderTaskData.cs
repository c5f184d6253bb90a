using System;
using System.Runtime.Serialization;

// Defines a loader task and its attributes during performance
[Serializable()]
[DataContract()]
public struct LoaderTaskData
{
  [DataMember()]
  public int version;
  // <see cref="ELoaderTask"/>
  [DataMember()]
  public string task;

  // Defines the duration of the execution of the action.
  // This applies to moving the control or lifting the cargo up or down.
  // The duration is specified in seconds
  [DataMember()]
  public float duration;
  // Wait a random amount of seconds after this task before doing the next
  [DataMember()]
  public float random;
}
