using UnityEngine;

using System;
using System.Runtime.Serialization;

// Structure for saving instance data of class HQTutorial
[DataContract()]
[Serializable()]
public struct HQTutorialData
{
  /// <summary>
  /// Tutorial progress flags.
  /// </summary>
  [DataMember()]
  public bool vehicleListViewed;
  [DataMember()]
  public bool personnelListViewed;
  [DataMember()]
  public bool personnelHired;
}
