using System;

// Structure for saving instance data of class BaseActionArea
[System.Serializable]
public struct ActionAreaData
{
  public int version;
  public string sourceGuid;
  public string guid;
  /// <summary>
  /// Links this area to a gate setup by guid.
  /// </summary>
  public string gateSetupGuid;
  public bool active;
  public bool actionTargetShowing;
  public string flightTaskGuid;
  /// <summary>
  /// Guid of the vehicle parked in the area.
  /// </summary>
  public string parkedVehicleGuid;
  public bool showing;
  public bool markerActive;
}
