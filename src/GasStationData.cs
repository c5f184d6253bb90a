// Structure for saving instance data of class GasStation
[System.Serializable]
public struct GasStationData
{
  public int version;
  public string guid;

  /// <summary>
  /// Same upgrade layout as AirportGateData.
  /// </summary>
  public GameGasStationData gameGasStation;

  public BuildingUpgradeData personnelUpdate;
  public BuildingUpgradeData pumpUpdate;
}
