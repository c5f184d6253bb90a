using UnityEngine;

using System;
using System.Runtime.Serialization;


// Structure for saving instance data of class GameGoals
[DataContract()]
[Serializable()]
public struct GameGoalsTutorialData
{
  /// <summary>
  /// Tutorial stage flag.
  /// </summary>
  [DataMember()]
  public bool firstStage;
}
