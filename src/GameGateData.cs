// Structure for saving instance data of class GameGate
[System.Serializable]
public struct GameGateData
{
  public int version;
  /// <summary>
  /// Same layout as the gas station, plus the plane at the gate.
  /// </summary>
  public string  worker0Guid;
  public string  worker1Guid;
  public int     upgradeWorker;
  public int     upgradePump;
  public string  planeGuid;
}
