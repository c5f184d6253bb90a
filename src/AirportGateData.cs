// Structure for saving instance data of class AirportGate
[System.Serializable]
public struct AirportGateData
{
  public int version;
  public string guid;
  public bool enable;

  public GameGateData gameGate;

  /// <summary>
  /// Upgrade levels of the gate's personnel and of its pump.
  /// </summary>
  public BuildingUpgradeData personnelUpdate;
  public BuildingUpgradeData pumpUpdate;
}
