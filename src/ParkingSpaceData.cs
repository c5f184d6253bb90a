using System;

// Structure for saving instance data of class ParkingSpace
[Serializable]
public struct ParkingSpaceData
{
  public int version;

  public string guid;
  /// <summary>
  /// A reserved space can be held before a vehicle is parked.
  /// </summary>
  public bool reserved;
  public string parkedVehicleGuid;
  public bool markerVisible;
  public int  collision;
}
