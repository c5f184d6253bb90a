using System.Collections.Generic;

// Structure for saving instance data of class FlightManager
[System.Serializable]
public struct FlightManagerData
{
  public int version;
  /// <summary>
  /// Guids of saved planes and flights.
  /// </summary>
  public List<string> planeDataGuids;
  public List<string> flightDataGuids;
  public int userActiveTaskCount;
}
