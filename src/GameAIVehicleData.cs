/*
 * Data-contract snapshot of an AI vehicle's path following: the path as a list of navigation
 * pieces, progress along it, speed and steering, a position split into three floats, and follow or
 * blocking links. The KnownType attributes let a DataContractSerializer recognize the list, line
 * and arc types inside the object graph.
 */
using System;
using System.Runtime.Serialization;

// Structure for saving instance data of class GameAIVehicle
[System.Serializable()]
[KnownTypeAttribute(typeof(NavigationObjectList))]
[KnownTypeAttribute(typeof(NavigationLineData))]
[KnownTypeAttribute(typeof(NavigationArcData))]
[DataContract()]
public struct GameAIVehicleData
{
  /// <summary>
  /// With DataContract applied, only fields marked DataMember are written, so a new field without
  /// the attribute is silently left out of the save.
  /// </summary>
  [DataMember()]
  public int version;
  
  [DataMember()]
  public NavigationObjectList pathPieces;
  [DataMember()]
  public float pathLength;
  [DataMember()]
  public float pathPos;
  [DataMember()]
  public bool reverse;
  [DataMember()]
  public bool valid;
  [DataMember()]
  public bool driving;
  [DataMember()]
  public bool done;

  [DataMember()]
  public float vehicleLength;
  [DataMember()]
  public float vehicleReadAxisLength;
  [DataMember()]
  public float steering;
  [DataMember()]
  public bool stop;
  [DataMember()]
  public float topSpeed;
  [DataMember()]
  public float speed;
  [DataMember()]
  public float targetSpeedFactor;

  [DataMember()]
  public float positionX;
  [DataMember()]
  public float positionY;
  [DataMember()]
  public float positionZ;

  [DataMember()]
  public int segmentIndex;
  [DataMember()]
  public float segmentLength;
  [DataMember()]
  public float segmentPos;

  [DataMember()]
  public bool obstacle;

  [DataMember()]
  public bool blocked;
  [DataMember()]
  public string followVehicleGuid;
  [DataMember()]
  public bool followAI;
  [DataMember()]
  public bool customNavigate;
}
