using System;

// Structure for saving instance data of class Parking
[Serializable]
public struct ParkingData
{
  public int version;
  public string guid;
  /// <summary>
  /// Whether the parking area is active.
  /// </summary>
  public bool enable;
}
