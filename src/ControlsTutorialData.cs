using System;
using System.Runtime.Serialization;

// Structure for saving instance data of class ControlsTutorial
[DataContract()]
[Serializable()]
public struct ControlsTutorialData
{
  /// <summary>
  /// Records whether the time speed and group switch controls have been used.
  /// </summary>
  [DataMember()]
  public bool timeSpeedUsed;
  [DataMember()]
  public bool groupSwitchUsed;
}
