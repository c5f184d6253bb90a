// Structure for saving instance data of class AirportGateSetup
[System.Serializable]
public struct AirportGateSetupData
{
  public int version;
  public string sourceGuid;
  public string guid;
  /// <summary>
  /// Guid of the gate this setup belongs to.
  /// </summary>
  public string gateGuid;
}
